/// <summary>
/// Holds string constants for leaderboard and achievement identifiers, told apart by their
/// leaderboard_ and achievement_ prefixes and listed in no particular order. Because these are
/// compile-time constants, the compiler copies each value into every place that references it.
/// Changing a value therefore takes effect only after the code that uses it is rebuilt.
/// </summary>
public static class GooglePlayIDs
{
    public const string leaderboard_w230 = "YOUR_LEADERBOARD_W230_ID";
    public const string leaderboard_w120 = "YOUR_LEADERBOARD_W120_ID";
    public const string achievement_outdoorsman = "YOUR_ACHIEVEMENT_OUTDOORSMAN_ID";
    public const string leaderboard_w122 = "YOUR_LEADERBOARD_W122_ID";
    public const string leaderboard_w123 = "YOUR_LEADERBOARD_W123_ID";
    public const string leaderboard_w124 = "YOUR_LEADERBOARD_W124_ID";
    public const string leaderboard_w125 = "YOUR_LEADERBOARD_W125_ID";
    public const string leaderboard_w126 = "YOUR_LEADERBOARD_W126_ID";
    public const string leaderboard_w127 = "YOUR_LEADERBOARD_W127_ID";
    public const string leaderboard_w128 = "YOUR_LEADERBOARD_W128_ID";
    public const string leaderboard_w129 = "YOUR_LEADERBOARD_W129_ID";
    public const string achievement_force_of_nature = "YOUR_ACHIEVEMENT_FORCE_OF_NATURE_ID";
    public const string achievement_case_of_the_mondays = "YOUR_ACHIEVEMENT_CASE_OF_THE_MONDAYS_ID";
    public const string leaderboard_w34 = "YOUR_LEADERBOARD_W34_ID";
    public const string leaderboard_w35 = "YOUR_LEADERBOARD_W35_ID";
    public const string leaderboard_w121 = "YOUR_LEADERBOARD_W121_ID";
    public const string leaderboard_w326 = "YOUR_LEADERBOARD_W326_ID";
    public const string leaderboard_w130 = "YOUR_LEADERBOARD_W130_ID";
    public const string achievement_death_from_above = "YOUR_ACHIEVEMENT_DEATH_FROM_ABOVE_ID";
    public const string achievement_the_beginning = "YOUR_ACHIEVEMENT_THE_BEGINNING_ID";
    public const string achievement_the_forest = "YOUR_ACHIEVEMENT_THE_FOREST_ID";
    public const string achievement_the_ice_wasteland = "YOUR_ACHIEVEMENT_THE_ICE_WASTELAND_ID";
    public const string leaderboard_w327 = "YOUR_LEADERBOARD_W327_ID";
    public const string leaderboard_w329 = "YOUR_LEADERBOARD_W329_ID";
    public const string leaderboard_world_1 = "YOUR_LEADERBOARD_WORLD_1_ID";
    public const string achievement_the_lower_they_fall = "YOUR_ACHIEVEMENT_THE_LOWER_THEY_FALL_ID";
    public const string leaderboard_world_3 = "YOUR_LEADERBOARD_WORLD_3_ID";
    public const string leaderboard_w11 = "YOUR_LEADERBOARD_W11_ID";
    public const string leaderboard_w12 = "YOUR_LEADERBOARD_W12_ID";
    public const string leaderboard_w13 = "YOUR_LEADERBOARD_W13_ID";
    public const string leaderboard_w14 = "YOUR_LEADERBOARD_W14_ID";
    public const string leaderboard_w15 = "YOUR_LEADERBOARD_W15_ID";
    public const string leaderboard_w16 = "YOUR_LEADERBOARD_W16_ID";
    public const string leaderboard_w17 = "YOUR_LEADERBOARD_W17_ID";
    public const string leaderboard_w18 = "YOUR_LEADERBOARD_W18_ID";
    public const string leaderboard_w19 = "YOUR_LEADERBOARD_W19_ID";
    public const string achievement_kingdom_savior = "YOUR_ACHIEVEMENT_KINGDOM_SAVIOR_ID";
    public const string achievement_the_desert = "YOUR_ACHIEVEMENT_THE_DESERT_ID";
    public const string leaderboard_w21 = "YOUR_LEADERBOARD_W21_ID";
    public const string leaderboard_w22 = "YOUR_LEADERBOARD_W22_ID";
    public const string leaderboard_w23 = "YOUR_LEADERBOARD_W23_ID";
    public const string leaderboard_w24 = "YOUR_LEADERBOARD_W24_ID";
    public const string leaderboard_w25 = "YOUR_LEADERBOARD_W25_ID";
    public const string leaderboard_w26 = "YOUR_LEADERBOARD_W26_ID";
    public const string leaderboard_w27 = "YOUR_LEADERBOARD_W27_ID";
    public const string leaderboard_w28 = "YOUR_LEADERBOARD_W28_ID";
    public const string leaderboard_w29 = "YOUR_LEADERBOARD_W29_ID";
    public const string leaderboard_w310 = "YOUR_LEADERBOARD_W310_ID";
    public const string leaderboard_w311 = "YOUR_LEADERBOARD_W311_ID";
    public const string leaderboard_w312 = "YOUR_LEADERBOARD_W312_ID";
    public const string leaderboard_w313 = "YOUR_LEADERBOARD_W313_ID";
    public const string leaderboard_w314 = "YOUR_LEADERBOARD_W314_ID";
    public const string leaderboard_w315 = "YOUR_LEADERBOARD_W315_ID";
    public const string leaderboard_w316 = "YOUR_LEADERBOARD_W316_ID";
    public const string leaderboard_w317 = "YOUR_LEADERBOARD_W317_ID";
    public const string leaderboard_w318 = "YOUR_LEADERBOARD_W318_ID";
    public const string leaderboard_w319 = "YOUR_LEADERBOARD_W319_ID";
    public const string achievement_in_unity_we_stand = "YOUR_ACHIEVEMENT_IN_UNITY_WE_STAND_ID";
    public const string leaderboard_w31 = "YOUR_LEADERBOARD_W31_ID";
    public const string leaderboard_w32 = "YOUR_LEADERBOARD_W32_ID";
    public const string leaderboard_w33 = "YOUR_LEADERBOARD_W33_ID";
    public const string achievement_the_bigger_they_are = "YOUR_ACHIEVEMENT_THE_BIGGER_THEY_ARE_ID";
    public const string achievement_stay_hydrated = "YOUR_ACHIEVEMENT_STAY_HYDRATED_ID";
    public const string leaderboard_w36 = "YOUR_LEADERBOARD_W36_ID";
    public const string leaderboard_w37 = "YOUR_LEADERBOARD_W37_ID";
    public const string leaderboard_w38 = "YOUR_LEADERBOARD_W38_ID";
    public const string leaderboard_w39 = "YOUR_LEADERBOARD_W39_ID";
    public const string leaderboard_w320 = "YOUR_LEADERBOARD_W320_ID";
    public const string leaderboard_w321 = "YOUR_LEADERBOARD_W321_ID";
    public const string leaderboard_w322 = "YOUR_LEADERBOARD_W322_ID";
    public const string leaderboard_w323 = "YOUR_LEADERBOARD_W323_ID";
    public const string leaderboard_w324 = "YOUR_LEADERBOARD_W324_ID";
    public const string leaderboard_w325 = "YOUR_LEADERBOARD_W325_ID";
    public const string achievement_its_a_trap = "YOUR_ACHIEVEMENT_ITS_A_TRAP_ID";
    public const string achievement_pyromaniac = "YOUR_ACHIEVEMENT_PYROMANIAC_ID";
    public const string leaderboard_w328 = "YOUR_LEADERBOARD_W328_ID";
    public const string achievement_came_in_like_a_meteor = "YOUR_ACHIEVEMENT_CAME_IN_LIKE_A_METEOR_ID";
    public const string leaderboard_world_2 = "YOUR_LEADERBOARD_WORLD_2_ID";
    public const string leaderboard_w210 = "YOUR_LEADERBOARD_W210_ID";
    public const string leaderboard_w211 = "YOUR_LEADERBOARD_W211_ID";
    public const string leaderboard_w212 = "YOUR_LEADERBOARD_W212_ID";
    public const string leaderboard_w213 = "YOUR_LEADERBOARD_W213_ID";
    public const string leaderboard_w214 = "YOUR_LEADERBOARD_W214_ID";
    public const string leaderboard_w215 = "YOUR_LEADERBOARD_W215_ID";
    public const string leaderboard_w216 = "YOUR_LEADERBOARD_W216_ID";
    public const string leaderboard_w217 = "YOUR_LEADERBOARD_W217_ID";
    public const string leaderboard_w218 = "YOUR_LEADERBOARD_W218_ID";
    public const string leaderboard_w219 = "YOUR_LEADERBOARD_W219_ID";
    public const string leaderboard_w330 = "YOUR_LEADERBOARD_W330_ID";
    public const string leaderboard_w220 = "YOUR_LEADERBOARD_W220_ID";
    public const string leaderboard_w221 = "YOUR_LEADERBOARD_W221_ID";
    public const string leaderboard_w222 = "YOUR_LEADERBOARD_W222_ID";
    public const string leaderboard_w223 = "YOUR_LEADERBOARD_W223_ID";
    public const string leaderboard_w224 = "YOUR_LEADERBOARD_W224_ID";
    public const string leaderboard_w225 = "YOUR_LEADERBOARD_W225_ID";
    public const string leaderboard_w226 = "YOUR_LEADERBOARD_W226_ID";
    public const string leaderboard_w227 = "YOUR_LEADERBOARD_W227_ID";
    public const string leaderboard_w228 = "YOUR_LEADERBOARD_W228_ID";
    public const string leaderboard_w229 = "YOUR_LEADERBOARD_W229_ID";
    public const string achievement_a_frosty_evening = "YOUR_ACHIEVEMENT_A_FROSTY_EVENING_ID";
    public const string leaderboard_w110 = "YOUR_LEADERBOARD_W110_ID";
    public const string leaderboard_w111 = "YOUR_LEADERBOARD_W111_ID";
    public const string leaderboard_w112 = "YOUR_LEADERBOARD_W112_ID";
    public const string leaderboard_w113 = "YOUR_LEADERBOARD_W113_ID";
    public const string leaderboard_w114 = "YOUR_LEADERBOARD_W114_ID";
    public const string leaderboard_w115 = "YOUR_LEADERBOARD_W115_ID";
    public const string leaderboard_w116 = "YOUR_LEADERBOARD_W116_ID";
    public const string leaderboard_w117 = "YOUR_LEADERBOARD_W117_ID";
    public const string leaderboard_w118 = "YOUR_LEADERBOARD_W118_ID";
    public const string leaderboard_w119 = "YOUR_LEADERBOARD_W119_ID";
    public const string achievement_the_end = "YOUR_ACHIEVEMENT_THE_END_ID";
}
