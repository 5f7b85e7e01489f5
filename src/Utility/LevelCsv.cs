/*
 * Holds a grid level made of its size, world, skill list, one cell per grid position and boss
 * settings, and reads it from or writes it to text cells ending in semicolons. Both loading
 * constructors walk a CsvFile in the same order: three single-value lines, a skills line via
 * getSkillsFormCsv, M grid rows via getFieldFromCsv, then a boss flag and a boss type. ToString
 * writes the same lines in the same order and flips rows and columns the same way, so written data
 * reads back into the same positions. Parse errors are logged rather than thrown, which leaves the
 * object partly filled.
 */
using System;
using System.Globalization;
using Brimerel;
using Brimerel.Enumerations;
using Brimerel.Log;
using Brimerel.Skills;
using System.Text;
using UnityEngine;

namespace Brimerel.Utility
{
    public class LevelCsv
    {
        /// <summary>
        /// One skill parsed from the text "type" or "type|duration". For example, "3|2.5" gives
        /// type 3 and duration 2.5, while "3" leaves Duration at -1, the marker for no duration.
        /// </summary>
        public struct SkillModel
        {
            public SkillActivation.SkillTypes Type;
            public float Duration;

            public SkillModel(string skillString)
            {
                // Defaults are set before parsing so every field is assigned. An input with no
                // non-empty parts makes skillParts[0] throw, and the loading constructor's catch
                // logs it.
                Type = SkillActivation.SkillTypes.Meteor;
                Duration = -1;

                skillString = skillString.Replace("\"", string.Empty);

                var skillParts = skillString.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
                // The integer is cast straight to the enum with no range check, so an unknown
                // number yields an undefined enum value.
                Type = (SkillActivation.SkillTypes) int.Parse(skillParts[0]);

                // The invariant culture makes "2.5" parse the same on any locale, and it matches
                // the invariant formatting in ToString.
                if (skillParts.Length >= 2)
                    Duration = float.Parse(skillParts[1], CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// One grid cell. Type 4 cells carry direction, player, team, unit type, base type and an
        /// optional unit cap, while other types carry only a collectable-star flag.
        /// </summary>
        public struct FieldModel
        {
            public int Type;
            public int Direction;
            public int Player;
            public int Team;
            public Settings.UnitType UnitType;
            public Settings.BaseType BaseType;
            /// <summary>
            /// -1 means no cap was given, and ToString leaves it out in that case.
            /// </summary>
            public int MaxUnitCount;
            public bool HasCollectAbleStar;

            public FieldModel(int typ, int direction, int player, int team, Settings.UnitType unitTyp, Settings.BaseType baseTyp, int maxUnits, bool star)
            {
                Type = typ;
                Direction = direction;
                Player = player;
                Team = team;
                UnitType = unitTyp;
                BaseType = baseTyp;
                MaxUnitCount = maxUnits;
                HasCollectAbleStar = star;
            }

            /// <summary>
            /// Parses the comma-split parts of one cell. For type 4, each later value is read only
            /// if all earlier ones exist, so "4,1,2" sets Direction 1 and Player 2 and keeps Team
            /// 0, Knight, KnightBase and MaxUnitCount -1. An empty parts array throws at parts[0].
            /// </summary>
            public FieldModel(string[] parts)
            {
                Type = 0;
                Direction = 0;
                Player = 0;
                Team = 0;
                UnitType = Settings.UnitType.Knight;
                BaseType = Settings.BaseType.KnightBase;
                MaxUnitCount = -1;
                HasCollectAbleStar = false;

                Type = int.Parse(parts[0].Replace("\"", string.Empty));
                if (Type == 4)
                {
                    if (parts.Length >= 2)
                    {
                        Direction = int.Parse(parts[1].Replace("\"", string.Empty));

                        if (parts.Length >= 3)
                        {
                            Player = int.Parse(parts[2].Replace("\"", string.Empty));

                            if (parts.Length >= 4)
                            {
                                Team = int.Parse(parts[3].Replace("\"", string.Empty));

                                if (parts.Length >= 5)
                                {
                                    UnitType = (Settings.UnitType)int.Parse(parts[4].Replace("\"", string.Empty));

                                    if (parts.Length >= 6)
                                    {
                                        BaseType = (Settings.BaseType)int.Parse(parts[5].Replace("\"", string.Empty));

                                        if (parts.Length >= 7)
                                        {
                                            MaxUnitCount = int.Parse(parts[6].Replace("\"", string.Empty));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (parts.Length >= 2)
                    {
                        // Only the exact value 1 sets the star, and any parts after the second are
                        // ignored.
                        int star = int.Parse(parts[1].Replace("\"", string.Empty));
                        if (star == 1)
                        {
                            HasCollectAbleStar = true;
                        }
                        else
                            HasCollectAbleStar = false;
                    }
                }
            }
        }

        /// <summary>
        /// Grid width and height. The defaults size the Field of the parameterless constructor, and
        /// loading replaces them from the first two lines before the grid is built from them.
        /// </summary>
        public int N = 5;
        public int M = 5;
        /// <summary>
        /// Starts empty so that ToString writes an empty skills line when nothing was loaded.
        /// </summary>
        public SkillModel[] Skills = new SkillModel[0];
        /// <summary>
        /// Indexed [x, y] with x in 0..N-1 and y in 0..M-1. It stays null in the loading
        /// constructors if parsing fails before the grid is reached.
        /// </summary>
        public FieldModel[,] Field;
        public Worlds World;
        public bool isBossLevel;
        /// <summary>
        /// Kept at World1 unless the last line parses as an integer.
        /// </summary>
        public Settings.BossType BossType = Settings.BossType.World1;

        public LevelCsv()
        {
            Field = new FieldModel[N, M];
        }

        /// <summary>
        /// Loads from the bytes of a text asset. An exception inside logs the CsvFile's current
        /// Line and stops parsing, so values already read stay set and the rest keep their
        /// defaults. The outer catch covers a null asset or a failing CsvFile construction.
        /// </summary>
        public LevelCsv(TextAsset txt)
        {
            try
            {
                Log.CsvFile file = new Log.CsvFile(txt.bytes, true);

                try
                {
                    // Each single-value line uses only its first cell with quotes removed. N and M
                    // must be set here before getFieldFromCsv, which sizes and walks the grid with
                    // them.
                    N = int.Parse(file.getnextLineAsArray()[0].Replace("\"", string.Empty));
                    M = int.Parse(file.getnextLineAsArray()[0].Replace("\"", string.Empty));
                    World = (Worlds)int.Parse(file.getnextLineAsArray()[0].Replace("\"", string.Empty));
                    Skills = getSkillsFormCsv(file);
                    Field = getFieldFromCsv(file);

                    var tmpstr = file.getnextLineAsArray()[0].Replace("\"", string.Empty);
                    int tmpinth = -1;
                    // A missing or non-numeric boss line leaves isBossLevel false, and only
                    // exactly 1 sets it.
                    if (int.TryParse(tmpstr, out tmpinth))
                    {
                        if (tmpinth == 1)
                        {
                            isBossLevel = true;
                        }
                    }

                    // tmpinth is reused here, and BossType changes only if this line parses.
                    tmpstr = file.getnextLineAsArray()[0].Replace("\"", string.Empty);

                    if (int.TryParse(tmpstr, out tmpinth))
                    {
                        BossType = (Settings.BossType)tmpinth;
                    }
                }
                catch (Exception ex)
                {
                    Debug.Log("Error in Line " + file.Line + ": " + ex);
                }

                // Reached after the inner catch too, so the file is closed even when parsing fails
                // partway.
                file.close();
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
            }
        }

        /// <summary>
        /// Same parsing as the TextAsset constructor, but the asset is loaded from Resources under
        /// LevelData/. Resources.Load returns null when nothing is found, and the as-cast gives
        /// null for a non-text asset; either way file.bytes throws and the outer catch logs it.
        /// </summary>
        public LevelCsv(string FileName)
        {
            try
            {
                TextAsset file = Resources.Load("LevelData/" + FileName) as TextAsset;
                Log.CsvFile csvFile = new Log.CsvFile(file.bytes, true);

                try
                {
                    N = int.Parse(csvFile.getnextLineAsArray()[0].Replace("\"", string.Empty));
                    M = int.Parse(csvFile.getnextLineAsArray()[0].Replace("\"", string.Empty));
                    World = (Worlds)int.Parse(csvFile.getnextLineAsArray()[0].Replace("\"", string.Empty));
                    Skills = getSkillsFormCsv(csvFile);
                    Field = getFieldFromCsv(csvFile);

                    var tmpstr = csvFile.getnextLineAsArray()[0].Replace("\"", string.Empty);
                    int tmpinth = -1;
                    if (int.TryParse(tmpstr, out tmpinth))
                    {
                        if (tmpinth == 1)
                        {
                            isBossLevel = true;
                        }
                    }

                    tmpstr = csvFile.getnextLineAsArray()[0].Replace("\"", string.Empty);

                    if(int.TryParse(tmpstr, out tmpinth))
                    {
                        BossType = (Settings.BossType)tmpinth;
                    }
                }
                catch (Exception ex)
                {
                    Debug.Log("Error in Line " + csvFile.Line + ": " + ex);
                }

                csvFile.close();
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
            }
        }

        /// <summary>
        /// Reads one line and splits its first cell on commas, turning each piece into a
        /// SkillModel. For example, a cell holding 1|3.5,2 gives two skills, the first with
        /// duration 3.5. An empty cell gives zero skills because empty entries are removed.
        /// </summary>
        private SkillModel[] getSkillsFormCsv(CsvFile file)
        {
            var skillString = file.getnextLineAsArray()[0].Replace("\"", string.Empty);
            var skillParts = skillString.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            var skills = new SkillModel[skillParts.Length];

            for (int i = 0; i < skillParts.Length; i++)
            {
                skills[i] = new SkillModel(skillParts[i]);
            }
            return skills;
        }

        /// <summary>
        /// Reads M lines, where the first fills the top row y = M-1 and the last fills y = 0.
        /// Columns are mirrored: with N = 3, x = 0 takes parts[2] and x = 2 takes parts[0]. Each
        /// line needs at least N cells or the index throws.
        /// </summary>
        private FieldModel[,] getFieldFromCsv(CsvFile file)
        {
            var level = new FieldModel[N, M];

            for (int y = M - 1; y >= 0; y--)
            {
                var parts = file.getnextLineAsArray();

                for (int x = 0; x < N; x++)
                {
                    var fieldString = parts[N - 1 - x];
                    var fieldParts = fieldString.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                    level[x, y] = new FieldModel(fieldParts);
                }
            }
            return level;
        }

        /// <summary>
        /// A plain cell is the value followed by the ';' terminator.
        /// </summary>
        public string writeFieldWithOutTextQualifier(string content)
        {
            return content + ';';
        }

        /// <summary>
        /// A quoted cell is used for values containing commas, and the readers strip the quotes
        /// again with Replace.
        /// </summary>
        public string writeField(string content)
        {
            return '"' + content + '"' + ';';
        }

        public string writeNextLine(string content)
        {
            return content + "\r\n";
        }

        /// <summary>
        /// Rebuilds the layout the constructors read, line for line. Grid dimensions come from
        /// Field itself rather than from N and M.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(writeNextLine(writeFieldWithOutTextQualifier(N.ToString())));
            sb.Append(writeNextLine(writeFieldWithOutTextQualifier(M.ToString())));
            sb.Append(writeNextLine(writeFieldWithOutTextQualifier(((int)World).ToString())));

            StringBuilder skills = new StringBuilder();

            for (int i = 0; i < Skills.Length; i++)
            {
                var skill = Skills[i];
                skills.Append(((int)skill.Type).ToString());

                // Duration -1 is the no-duration marker, so it is left out and reads back as -1.
                if (skill.Duration != -1)
                {
                    skills.Append("|");
                    skills.Append(skill.Duration.ToString(CultureInfo.InvariantCulture));
                }

                if (i < Skills.Length - 1)
                {
                    skills.Append(",");
                }
            }

            // A non-empty skill list is quoted because it may contain commas, while an empty one
            // writes just ";".
            sb.Append(
                skills.Length != 0
                    ? writeNextLine(writeField(skills.ToString()))
                    : writeNextLine(writeFieldWithOutTextQualifier(skills.ToString()))
                );

            // For field: 
            for (int y = Field.GetLength(1) - 1; y >= 0; y--)
            {
                StringBuilder line = new StringBuilder();

                for (int x = 0; x < Field.GetLength(0); x++)
                {

                    // Uses the same mirrored column index as getFieldFromCsv, so the first cell in
                    // the line is the highest x in Field and positions survive a write followed by
                    // a read.
                    FieldModel f = Field[Field.GetLength(0) - 1 - x, y];

                    // Type 0 writes "0", or "0,1" when it has a star. Type 4 writes its six
                    // values, plus MaxUnitCount when it is not -1, inside quotes. Any other type
                    // writes only its number, so its star flag is not written.
                    if (f.Type == 0 || f.Type == 4)
                    {
                        StringBuilder sbLine = new StringBuilder();

                        if (f.Type == 0)
                        {
                            sbLine.Append(f.Type.ToString());
                            if (f.HasCollectAbleStar)
                            {
                                sbLine.Append(",1");
                            }

                            line.Append(writeFieldWithOutTextQualifier(sbLine.ToString()));
                        }
                        else
                        {
                            sbLine.Append(f.Type.ToString());
                            sbLine.Append(",");
                            sbLine.Append(f.Direction);
                            sbLine.Append(",");
                            sbLine.Append(f.Player);
                            sbLine.Append(",");
                            sbLine.Append(f.Team);
                            sbLine.Append(",");
                            sbLine.Append(((int)f.UnitType).ToString());
                            sbLine.Append(",");
                            sbLine.Append(((int)f.BaseType).ToString());

                            if (f.MaxUnitCount != -1)
                            {
                                sbLine.Append(",");
                                sbLine.Append(f.MaxUnitCount.ToString());
                            }

                            line.Append(writeField(sbLine.ToString()));
                        }

                    }
                    else
                    {
                        line.Append(writeFieldWithOutTextQualifier(f.Type.ToString()));
                    }
                }

                sb.Append(writeNextLine(line.ToString()));
            }

            // Writes the boss flag as 1 or 0, matching the reader, which treats only 1 as true.
            sb.Append(writeNextLine(writeFieldWithOutTextQualifier((isBossLevel) ? "1" : "0")));
            sb.Append(writeNextLine(writeFieldWithOutTextQualifier(((int)BossType).ToString())));


            return sb.ToString();
        }
    }
}
