/*
 * Talks to the profile database through MySqlConnector: each call opens a new connection for its
 * one statement or query and closes it again. Values travel as positional parameters rather than
 * being pasted into the SQL. Execute and Query catch every exception, log it and report failure as
 * false or null, so no method throws to its caller. The coroutines yield nothing, so
 * StartCoroutine completes them at once, and results reach the caller only through the passed
 * callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Text;
using Brimerel.Singleplayer;
using MySqlConnector;

namespace Brimerel.Database
{
    /// <summary>
    /// Online profile, friends and the single-player log on the MariaDB server (tables in schema.sql).
    /// Each coroutine runs its query when started and hands the result to its callbacks; texts are
    /// records separated by % with fields separated by |.
    /// </summary>
    public class MySql : MonoBehaviour
    {
        public string Host = "127.0.0.1";
        public int Port = 3306;
        public string User = "brimerel";
        public string Password = "brimerel";
        public string Database = "brimerel";

        /// <summary>
        /// Opens a fresh connection per call with a 5-second connect timeout; a failure to connect
        /// throws here and is caught by Execute or Query.
        /// </summary>
        MySqlConnection Open()
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
            builder.Server = Host;
            builder.Port = (uint)Port;
            builder.UserID = User;
            builder.Password = Password;
            builder.Database = Database;
            builder.ConnectionTimeout = 5;
            MySqlConnection connection = new MySqlConnection(builder.ConnectionString);
            connection.Open();
            return connection;
        }

        MySqlCommand Command(MySqlConnection connection, string sql, params object[] values)
        {
            MySqlCommand command = new MySqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return command;
        }

        // Runs a statement; false (and a logged error) when the server could not be reached.
        bool Execute(string sql, params object[] values)
        {
            try
            {
                // The using block closes the connection even when the statement throws.
                using (MySqlConnection connection = Open())
                {
                    Command(connection, sql, values).ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("MySql: " + e.Message);
                return false;
            }
        }

        // Rows as text: fields joined by |, rows by %. Null when the server could not be reached.
        string Query(string sql, params object[] values)
        {
            try
            {
                StringBuilder text = new StringBuilder();
                using (MySqlConnection connection = Open())
                using (MySqlDataReader reader = Command(connection, sql, values).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The % goes before every row but the first, so one row gives no separator
                        // and no rows give an empty string, which callers tell apart from null.
                        if (text.Length > 0) text.Append('%');
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            if (i > 0) text.Append('|');
                            // Invariant culture writes numbers such as seconds with a dot,
                            // whatever the machine's locale.
                            text.Append(Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
                return text.ToString();
            }
            catch (Exception e)
            {
                Debug.LogError("MySql: " + e.Message);
                return null;
            }
        }

        public IEnumerator loadAvatarAndName(int userId, Action<string> name, Action<int> avatar, Action<ArrayList> unlockedAvatarIds)
        {
            string result = Query("SELECT name, avatar, unlocked_avatars FROM users WHERE id = @p0", userId);
            // An empty text means no such user and null means no connection; in both cases no
            // callback is called.
            if (!string.IsNullOrEmpty(result))
            {
                string[] data = result.Split('|');
                name(data[0]);
                avatar(int.Parse(data[1]));
                ArrayList unlocked = new ArrayList();
                // The third field is a comma list of ids; empty entries are dropped, so an empty
                // column gives an empty list.
                foreach (string id in data[2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    unlocked.Add(int.Parse(id));
                }
                unlockedAvatarIds(unlocked);
            }
            yield break;
        }

        public IEnumerator changeUserName(string name, int userId)
        {
            Execute("UPDATE users SET name = @p0 WHERE id = @p1", name, userId);
            yield break;
        }

        public IEnumerator changeAvatar(int avatar, int userId)
        {
            Execute("UPDATE users SET avatar = @p0 WHERE id = @p1", avatar, userId);
            yield break;
        }

        // Hit: name|avatar|userId|status. No hit: a text starting with "A " that the caller shows.
        public IEnumerator searchEMail(int userId, string email, Action<string> result, Action<bool> error)
        {
            string hit = Query("SELECT name, avatar, id, status FROM users WHERE email = @p0", email);
            // Null and an empty text both report an error, each with its own message.
            if (hit == null)
            {
                result("A connection to the server could not be made.");
                error(true);
            }
            else if (hit.Length == 0)
            {
                result("A player with this e-mail address does not exist.");
                error(true);
            }
            else
            {
                result(hit);
                error(false);
            }
            yield break;
        }

        public void StatusToText(string status, Text target)
        {
            // Any status other than "1" or "2", null included, shows as Offline.
            switch (status)
            {
                case "1":
                    target.text = "Online";
                    break;
                case "2":
                    target.text = "In a game";
                    break;
                default:
                    target.text = "Offline";
                    break;
            }
        }

        // A request that is already open is not sent twice.
        public IEnumerator sendFriendRequest(int userId, string userName, int friendUserId)
        {
            // INSERT IGNORE turns a duplicate-key error into no row being added instead of a
            // failure.
            Execute("INSERT IGNORE INTO friend_requests (user_id, friend_user_id) VALUES (@p0, @p1)", userId, friendUserId);
            yield break;
        }

        // Friends: name|avatar|status|userId|email, separated by %.
        public IEnumerator getFriendlist(int userId, Action<string> result)
        {
            // Null from a failed query becomes an empty text, so callers get no friends rather
            // than null.
            result(Query("SELECT u.name, u.avatar, u.status, u.id, u.email FROM friends f JOIN users u ON u.id = f.friend_user_id WHERE f.user_id = @p0 ORDER BY u.name", userId) ?? string.Empty);
            yield break;
        }

        // Requests to the user: requestId|userId|name of the asking user, separated by %.
        public IEnumerator getRequestlist(int userId, Action<string> result)
        {
            result(Query("SELECT r.id, u.id, u.name FROM friend_requests r JOIN users u ON u.id = r.user_id WHERE r.friend_user_id = @p0 ORDER BY r.id", userId) ?? string.Empty);
            yield break;
        }

        public IEnumerator sendacceptFriendRequest(int requestId)
        {
            // The UNION yields both directions of the pair, so each user lists the other as a
            // friend; the request is then deleted in the same command.
            Execute("INSERT IGNORE INTO friends (user_id, friend_user_id) SELECT user_id, friend_user_id FROM friend_requests WHERE id = @p0 " +
                "UNION SELECT friend_user_id, user_id FROM friend_requests WHERE id = @p0; DELETE FROM friend_requests WHERE id = @p0", requestId);
            yield break;
        }

        public IEnumerator senddenyFriendRequest(int requestId)
        {
            Execute("DELETE FROM friend_requests WHERE id = @p0", requestId);
            yield break;
        }

        public IEnumerator sendremoveFriend(int userId, int friendUserId)
        {
            // Deletes both directions that accepting a request inserted.
            Execute("DELETE FROM friends WHERE (user_id = @p0 AND friend_user_id = @p1) OR (user_id = @p1 AND friend_user_id = @p0)", userId, friendUserId);
            yield break;
        }

        /// <summary>
        /// Not a coroutine: it runs the insert at once, and a failure is only logged.
        /// </summary>
        public void StartSendingSinlePlayerLog(LevelSave level, string version, string runTime, double seconds, float realSeconds, int kills, int deaths, int win)
        {
            Execute("INSERT INTO single_player_log (level, stars, version, run_time, seconds, real_seconds, kills, deaths, win) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)", level.Name, level.Stars, version, runTime, seconds, realSeconds, kills, deaths, win);
        }
    }
}
