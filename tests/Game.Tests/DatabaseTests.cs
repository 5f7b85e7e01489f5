/*
 * Each test writes users and friend rows with direct SQL and builds the panel under test from bare
 * `GameObject`s under one root. It then calls the panel's public methods and steps the engine a
 * few frames. Finally it checks both the UI objects and the database rows. PlayerPrefs "UserID"
 * picks the acting user. Every user gets a fresh GUID-based email, and the logged level gets a
 * GUID-based name, so rows from other runs do not match the queries.
 */
using System;
using System.Collections.Generic;
using Brimerel.Database;
using Brimerel.Singleplayer;
using Brimerel.UI;
using Brimerel.Utility;
using MySqlConnector;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The profile, search and friend-list panels and the level log against the MariaDB that .ci/run
    // starts (BRIMEREL_DB_* override the MySql component's defaults).
    [Collection("Engine")]
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// Every panel is parented here, so destroying this one object in `Dispose` removes the
        /// whole test scene.
        /// </summary>
        readonly GameObject root = new GameObject("DatabaseTestScene");
        readonly MySql db;

        public DatabaseTests()
        {
            GameObject ui = Child(root, "UI");
            // The component is added first so that its default connection values serve as
            // fallbacks; a port variable that is not a number makes `int.Parse` throw.
            db = ui.AddComponent<MySql>();
            db.Host = Environment.GetEnvironmentVariable("BRIMEREL_DB_HOST") ?? db.Host;
            db.Port = int.Parse(Environment.GetEnvironmentVariable("BRIMEREL_DB_PORT") ?? db.Port.ToString());
            db.User = Environment.GetEnvironmentVariable("BRIMEREL_DB_USER") ?? db.User;
            db.Password = Environment.GetEnvironmentVariable("BRIMEREL_DB_PASSWORD") ?? db.Password;
            db.Database = Environment.GetEnvironmentVariable("BRIMEREL_DB_NAME") ?? db.Database;
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(root);
            // Unity performs `Destroy` at the end of a frame, so one step is needed for the scene
            // to be gone before the next test.
            Frames(1);
        }

        // ---- database and scene helpers ----

        object Sql(string sql, params object[] values)
        {
            // Opens a new connection on every call and binds the values as @p0, @p1 and so on;
            // `ExecuteScalar` returns the first column of the first row, or null if there is none.
            MySqlConnectionStringBuilder b = new MySqlConnectionStringBuilder
            {
                Server = db.Host, Port = (uint)db.Port, UserID = db.User, Password = db.Password, Database = db.Database
            };
            using (MySqlConnection c = new MySqlConnection(b.ConnectionString))
            {
                c.Open();
                MySqlCommand cmd = new MySqlCommand(sql, c);
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
                return cmd.ExecuteScalar();
            }
        }

        // A user row as a new player has it; returns its id, email is "<name>-<guid>@example.org".
        int NewUser(string name, out string email)
        {
            email = name + "-" + Guid.NewGuid().ToString("N") + "@example.org";
            // Both statements run in one command on one connection, which is what lets
            // `LAST_INSERT_ID()` return the id of the row just inserted.
            return Convert.ToInt32(Sql("INSERT INTO users (name, email) VALUES (@p0, @p1); SELECT LAST_INSERT_ID()", name, email));
        }

        int NewUser(string name) { string email; return NewUser(name, out email); }

        static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            GameObject g = new GameObject(name, components);
            // Passing false keeps the child's local position, rotation and scale rather than its
            // world ones.
            g.transform.SetParent(parent.transform, false);
            return g;
        }

        /// <summary>
        /// Looks up a child by name; a missing child leads to a null-reference exception instead of
        /// a test failure message.
        /// </summary>
        static T Find<T>(GameObject g, string child) { return g.transform.FindChild(child).GetComponent<T>(); }

        SaveScript Profile()
        {
            GameObject g = Child(root, "Profile", typeof(RectTransform));
            SaveScript save = g.AddComponent<SaveScript>();
            save.mysql = db;
            // The loop fills three slots of `Avatars` and `changeAvatarButtons`, so both arrays
            // must hold at least three entries; the sprites are compared by reference later.
            for (int i = 0; i < 3; i++)
            {
                save.Avatars[i] = Sprite.Create(null, new Rect(0, 0, 64, 64), Vector2.zero);
                save.changeAvatarButtons[i] = Child(g, "AvatarButton" + i, typeof(Button));
            }
            // The panel needs a "Text" child for the error message; it starts inactive, so
            // `activeSelf` shows whether an error was raised.
            save.ErrorPanel = Child(g, "ErrorPanel", typeof(RectTransform));
            Child(save.ErrorPanel, "Text", typeof(Text));
            save.ErrorPanel.SetActive(false);
            save.AvatarImageObject = Child(g, "AvatarImage", typeof(Image)).GetComponent<Image>();
            save.NameInput = Child(g, "NameInput", typeof(InputField)).GetComponent<InputField>();
            return save;
        }

        static GameObject Row(string name, params string[] children)
        {
            GameObject row = new GameObject(name, typeof(RectTransform));
            row.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 60);
            foreach (string c in children)
            {
                string[] p = c.Split(':');
                // Each spec is "name" or "name:Image"; a spec ending in "Button" gets a `Button`,
                // and any other gets a `Text`. For example, "AvatarImage:Image" gives an `Image`,
                // "RemoveButton" a `Button` and "Status" a `Text`.
                Child(row, p[0], p.Length > 1 && p[1] == "Image" ? typeof(Image) : c.EndsWith("Button") ? typeof(Button) : typeof(Text));
            }
            return Engine.Prefab(row);
        }

        FriendList Friends(SaveScript avatars)
        {
            GameObject g = Child(root, "FriendList", typeof(RectTransform));
            FriendList list = g.AddComponent<FriendList>();
            list.mysqlscript = db;
            list.avatarscript = avatars;
            list.PlayerUIPanel_Prefab = Row("PlayerUIPanel", "Username", "Status", "AvatarImage:Image", "RemoveButton");
            list.requestUIPanel_Prefab = Row("RequestUIPanel", "Text", "AcceptButton", "DenyButton");
            list.friendlistPanel = Child(g, "FriendListPanel", typeof(RectTransform));
            // The rows are added under FriendListPanel/Viewport/Content; the panel starts
            // inactive, so the first toggle opens it.
            GameObject viewport = Child(list.friendlistPanel, "Viewport", typeof(RectTransform));
            list.friendlistContent = Child(viewport, "Content", typeof(RectTransform));
            list.friendlistScrollBar = Child(list.friendlistPanel, "Scrollbar", typeof(Scrollbar)).GetComponent<Scrollbar>();
            list.friendlistPanel.SetActive(false);
            return list;
        }

        // The rows the friend-list panel shows: "Username" text of a friend, "Text" of a request.
        static List<GameObject> Rows(FriendList list)
        {
            List<GameObject> rows = new List<GameObject>();
            // Only direct children of the content object count as rows.
            foreach (Transform t in list.friendlistContent.transform) rows.Add(t.gameObject);
            return rows;
        }

        static List<string> Shown(FriendList list)
        {
            List<string> texts = new List<string>();
            foreach (GameObject r in Rows(list))
                texts.Add(Find<Text>(r, r.transform.FindChild("Username") != null ? "Username" : "Text").text);
            return texts;
        }

        // Opens the friend list as the given user (PlayerPrefs "UserID") and waits for the rows.
        static void Open(FriendList list, int userId)
        {
            PlayerPrefs.SetInt("UserID", userId);
            // An open panel is closed first, so the following toggle always opens it and loads the
            // rows for the newly set user; three frames give the rows time to appear.
            if (list.friendlistPanel.activeSelf) list.toogleFriendList();
            list.toogleFriendList();
            Frames(3);
        }

        SearchFriend Search(SaveScript avatars, FriendList list)
        {
            GameObject g = Child(root, "Search", typeof(RectTransform));
            SearchFriend search = g.AddComponent<SearchFriend>();
            search.mysqlscript = db;
            search.avatarscript = avatars;
            search.friendlist_script = list;
            search.input_email = Child(g, "EMail", typeof(InputField)).GetComponent<InputField>();
            search.errorAusgabe = Child(g, "Error", typeof(Text)).GetComponent<Text>();
            search.friendSearchPanel = Child(g, "FriendSearchPanel", typeof(RectTransform));
            Child(search.friendSearchPanel, "Username", typeof(Text));
            Child(search.friendSearchPanel, "Status", typeof(Text));
            Child(search.friendSearchPanel, "AvatarImage", typeof(Image));
            Child(search.friendSearchPanel, "RequestButton", typeof(Button));
            // The search panel starts hidden; a successful search shows it with the found user's
            // name, status and avatar.
            search.friendSearchPanel.SetActive(false);
            return search;
        }

        // ---- one test per job ----

        [Fact]
        public void ProfileLoadsAndChangesNameAndAvatar()
        {
            int anna = NewUser("Anna");
            // The stored numbers are one-based: "1,3" makes buttons 0 and 2 interactable.
            Sql("UPDATE users SET unlocked_avatars = '1,3' WHERE id = @p0", anna);
            PlayerPrefs.SetInt("UserID", anna);
            SaveScript save = Profile();
            save.updateUserID();
            Frames(2);
            Assert.Equal("Anna", save.NameInput.text);
            Assert.Equal(new[] { true, false, true }, Array.ConvertAll(save.changeAvatarButtons, b => b.GetComponent<Button>().interactable));

            // A name containing '|' is rejected; the error panel shows "Username invalid!" and the
            // stored name stays unchanged.
            save.NameInput.text = "An|na";
            save.changeName(save.NameInput);
            Frames(1);
            Assert.True(save.ErrorPanel.activeSelf);
            Assert.Equal("Username invalid!", Find<Text>(save.ErrorPanel, "Text").text);
            Assert.Equal("Anna", Sql("SELECT name FROM users WHERE id = @p0", anna));

            // A valid name and avatar 2 are both saved; the shown sprite must be the very same
            // `Avatars[2]` object.
            save.NameInput.text = "Anna B";
            save.changeName(save.NameInput);
            save.changeAvatar(2);
            Frames(1);
            Assert.False(save.ErrorPanel.activeSelf);
            Assert.Same(save.Avatars[2], save.AvatarImageObject.sprite);
            Assert.Equal("Anna B", Sql("SELECT name FROM users WHERE id = @p0", anna));
            Assert.Equal(2, Convert.ToInt32(Sql("SELECT avatar FROM users WHERE id = @p0", anna)));
        }

        [Fact]
        public void SearchByEMailShowsThePlayerOrTheErrorAndSendsARequest()
        {
            string benMail;
            int anna = NewUser("Anna"), ben = NewUser("Ben", out benMail);
            PlayerPrefs.SetInt("UserID", anna);
            PlayerPrefs.SetString("Player_Name", "Anna");
            SaveScript avatars = Profile();
            SearchFriend search = Search(avatars, Friends(avatars));

            // An unknown email gives an error starting with "A " and keeps the result panel
            // hidden.
            search.input_email.text = "nobody-" + Guid.NewGuid().ToString("N") + "@example.org";
            search.startsearch();
            Frames(2);
            Assert.StartsWith("A ", search.errorAusgabe.text);
            Assert.False(search.friendSearchPanel.activeSelf);

            // A known email clears the error and shows the user's name, "Offline" and avatar 0,
            // which is a new user's default.
            search.input_email.text = benMail;
            search.startsearch();
            Frames(2);
            Assert.Equal(string.Empty, search.errorAusgabe.text);
            Assert.True(search.friendSearchPanel.activeSelf);
            Assert.Equal("Ben", Find<Text>(search.friendSearchPanel, "Username").text);
            Assert.Equal("Offline", Find<Text>(search.friendSearchPanel, "Status").text);
            Assert.Same(avatars.Avatars[0], Find<Image>(search.friendSearchPanel, "AvatarImage").sprite);

            // The request button writes one friend_requests row from the acting user to the found
            // one and hides the panel.
            Find<Button>(search.friendSearchPanel, "RequestButton").onClick.Invoke();
            Frames(2);
            Assert.False(search.friendSearchPanel.activeSelf);
            Assert.Equal(1, Convert.ToInt32(Sql("SELECT COUNT(*) FROM friend_requests WHERE user_id = @p0 AND friend_user_id = @p1", anna, ben)));
        }

        [Fact]
        public void RequestListShowsTheRequestAndAcceptMakesBothFriends()
        {
            int anna = NewUser("Anna"), ben = NewUser("Ben");
            FriendList list = Friends(Profile());
            // One step lets Unity call `Start` on the new components before the request row
            // exists.
            Engine.Step();
            Sql("INSERT INTO friend_requests (user_id, friend_user_id) VALUES (@p0, @p1)", anna, ben);

            // Opened as the recipient, the list shows a single request row; accepting it turns
            // that row into a friend row whose `UserID` is the requester's.
            Open(list, ben);
            Assert.Equal(new[] { "Anna wants to become your friend." }, Shown(list));
            Find<Button>(Rows(list)[0], "AcceptButton").onClick.Invoke();
            Frames(3);
            Assert.Equal(new[] { "Anna" }, Shown(list));
            Assert.Equal(anna, ((Friend)list.Friends[0]).UserID);

            // Opened as the requester, the list shows the recipient too, so accepting makes the
            // friendship hold in both directions.
            Open(list, anna);
            Assert.Equal(new[] { "Ben" }, Shown(list));
        }

        [Fact]
        public void DenyRemovesTheRequest()
        {
            int anna = NewUser("Anna"), ben = NewUser("Ben");
            FriendList list = Friends(Profile());
            Engine.Step();
            Sql("INSERT INTO friend_requests (user_id, friend_user_id) VALUES (@p0, @p1)", anna, ben);

            Open(list, ben);
            // Denying clears the request for the recipient, leaves no row in the table, and gives
            // the requester no friend either.
            Find<Button>(Rows(list)[0], "DenyButton").onClick.Invoke();
            Frames(3);
            Assert.Empty(Shown(list));
            Assert.Equal(0, Convert.ToInt32(Sql("SELECT COUNT(*) FROM friend_requests WHERE friend_user_id = @p0", ben)));
            Open(list, anna);
            Assert.Empty(Shown(list));
        }

        [Fact]
        public void RemoveFriendEndsTheFriendshipForBoth()
        {
            int anna = NewUser("Anna"), ben = NewUser("Ben");
            // A friendship is stored as two rows, one per direction; removing it from one side
            // must leave neither user listing the other.
            Sql("INSERT INTO friends (user_id, friend_user_id) VALUES (@p0, @p1), (@p1, @p0)", anna, ben);
            FriendList list = Friends(Profile());
            Engine.Step();

            Open(list, anna);
            Assert.Equal(new[] { "Ben" }, Shown(list));
            Find<Button>(Rows(list)[0], "RemoveButton").onClick.Invoke();
            Frames(3);
            Assert.Empty(Shown(list));
            Open(list, ben);
            Assert.Empty(Shown(list));
        }

        [Fact]
        public void WonLevelIsLogged()
        {
            // With the time scale at 1, the 200 frames advance game time, which the test expects
            // to reach at least three seconds.
            Time.timeScale = 1;
            Statistics stats = new Statistics(2);
            Frames(200);
            stats.AddKill(0);
            stats.AddKill(0);
            stats.AddDeath(0);
            LevelSave level = new LevelSave { Name = "Level " + Guid.NewGuid().ToString("N"), Stars = 2 };
            stats.SendSinglePlayerLog(level, true, db);
            string where = " FROM single_player_log WHERE level = @p0";
            // Two kills and one death for player 0 with a win and 2 stars are read back as
            // "2|1|1|2": kills, deaths, win as 1, and stars.
            Assert.Equal("2|1|1|2", Sql("SELECT CONCAT_WS('|', kills, deaths, win, stars)" + where, level.Name));
            // The logged version must equal the text of the "Version" resource, and the run time
            // and seconds must equal what `Statistics` reports.
            Assert.Equal(Resources.Load<TextAsset>("Version").text, Sql("SELECT version" + where, level.Name));
            Assert.Equal(stats.GetRunTime(), Sql("SELECT run_time" + where, level.Name));
            Assert.True(stats.GetSeconds() >= 3);
            Assert.Equal(stats.GetSeconds(), Convert.ToDouble(Sql("SELECT seconds" + where, level.Name)));
            Assert.True(Convert.ToDouble(Sql("SELECT real_seconds" + where, level.Name)) >= 0);
        }
    }
}
