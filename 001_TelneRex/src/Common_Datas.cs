using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Threading.Tasks;
using MySqlConnector;
using TelneRex.ModelCS;
using TelneRex.Services;
using Xamarin.Forms;

namespace TelneRex
{
    /// <summary>
    /// The session state that the pages share, and their calls to the database. The settings are read
    /// once from the environment variables DBIP, DBPort, DBID, DBPassword, DBName and ShapeURL.
    /// </summary>
    public static class Common_Datas
    {
        #region "사용자"
        public static string Uid, Uphone, Upw, Uchange, Ugroup, Udept, Ugb;
        #endregion

        #region "앱"
        public static string GetAppName, GetAppRev;
        public static string appnic = "TelneRex";
        public static string INI_ServerName, INI_Version, INI_OTAURL, INI_ExtStr;
        public static int Delay_msec = 100;
        public static int Delay_1sec = 1000;
        public static Color piColor1 = Color.FromHex("#BCB6FF");
        public static Color piColor2 = Color.FromHex("#B8E1FF");
        public static Color paColor1 = Color.FromHex("#A9FFF7");
        public static Color paColor2 = Color.FromHex("#94FBAB");
        public static Color rdColor = Color.FromHex("#82ABA1");
        #endregion

        #region "검색, 선택"
        public static string Pop_Str, Pop_Page, Pop_Err;
        public static string Search_WH, Search_StrGB, Search_Brand, Search_MainCategory, Search_StrPP;
        public static string Selected_Barcode, Selected_Prodcode;
        public static int Selected_Num;
        public static List<string> M_POPList = new List<string>();
        public static ObservableCollection<Model_Common> M_CommonList = new ObservableCollection<Model_Common>();
        public static Model_Common SEL_CommonList, SEL_CommonList2;
        public static Button L_SortBut;
        public static bool L_SortDesc;
        #endregion

        #region "설정"
        static string Setting(string key, string fallback) => Environment.GetEnvironmentVariable(key) ?? fallback;

        public static string ShapeURL = Setting("ShapeURL", "http://localhost/shape/");
        static string DBIP = Setting("DBIP", "localhost");
        static string DBPort = Setting("DBPort", "3306");
        static string DBID = Setting("DBID", "telnerex");
        static string DBPassword = Setting("DBPassword", "telnerex");
        static string DBName = Setting("DBName", "telnerex");
        #endregion

        static MySqlConnection Connection(int seconds)
        {
            return new MySqlConnection(new MySqlConnectionStringBuilder
            {
                Server = DBIP,
                Port = uint.Parse(DBPort),
                UserID = DBID,
                Password = DBPassword,
                Database = DBName,
                CharacterSet = "utf8mb4",
                ConnectionTimeout = (uint)seconds
            }.ConnectionString);
        }

        static void Log(string logFrom, Exception ex)
        {
            DependencyService.Get<IAppLogger>()?.Error(ex, logFrom);
        }

        /// <summary>
        /// The rows of the SQL's first result, or null when the server can't be reached or the SQL fails.
        /// </summary>
        public static async Task<DataTableReader> ExeSQL(string logFrom, string sql, int seconds)
        {
            try
            {
                using (var connection = Connection(seconds))
                {
                    await connection.OpenAsync();
                    using (var command = new MySqlCommand(sql, connection))
                    using (var reader = await command.ExecuteReaderAsync())
                    {
                        var table = new DataTable();
                        new DataSet { EnforceConstraints = false }.Tables.Add(table);
                        table.Load(reader);
                        return table.CreateDataReader();
                    }
                }
            }
            catch (Exception ex)
            {
                Log(logFrom, ex);
                return null;
            }
        }

        /// <summary>
        /// The rows the SQL changed, or -1 when the server can't be reached or the SQL fails.
        /// </summary>
        public static async Task<int> ExeNonQuery(string logFrom, string sql, int seconds)
        {
            try
            {
                using (var connection = Connection(seconds))
                {
                    await connection.OpenAsync();
                    using (var command = new MySqlCommand(sql, connection))
                    {
                        return await command.ExecuteNonQueryAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                Log(logFrom, ex);
                return -1;
            }
        }

        /// <summary>
        /// Whether the database server answers within the given seconds.
        /// </summary>
        public static async Task<bool> Network_Check(int seconds)
        {
            try
            {
                using (var connection = Connection(seconds))
                {
                    await connection.OpenAsync();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log("Network_Check", ex);
                return false;
            }
        }

        /// <summary>
        /// Runs the SQL with values bound to @p0, @p1, ... and returns when the write is done: the rows
        /// changed, or -1 on a failure, which is logged.
        /// </summary>
        internal static int Execute(string logFrom, string sql, params object[] values)
        {
            try
            {
                using (var connection = Connection(3))
                {
                    connection.Open();
                    using (var command = new MySqlCommand(sql, connection))
                    {
                        for (int i = 0; i < values.Length; i++)
                        {
                            command.Parameters.AddWithValue("@p" + i, values[i] ?? "");
                        }
                        return command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                Log(logFrom, ex);
                return -1;
            }
        }

        /// <summary>
        /// CALL JuNi_Cal(op, values...), the values bound and the unused arguments empty.
        /// </summary>
        static void JuNi_Cal(string op, params object[] values)
        {
            var args = new object[6];
            args[0] = op;
            values.CopyTo(args, 1);
            Execute("Common_Datas.JuNi_Cal " + op, "CALL `JuNi_Cal`(@p0, @p1, @p2, @p3, @p4, @p5, '', '', '', '')", args);
        }

        /// <summary>
        /// State 1 adds qty to the item's picked quantity, 3 to its packed quantity; state 4 with no
        /// prodcode counts one more print of the order.
        /// </summary>
        public static void Set_JuniQ(string order, string prodcode, int qty, string state)
        {
            JuNi_Cal("4", order, prodcode, qty, state, Uid);
        }

        /// <summary>
        /// Sets the item's status code, or with no prodcode the order's and all its items'.
        /// </summary>
        public static void Set_JuniGB(string order, string code, string prodcode = null)
        {
            JuNi_Cal("5", order, code, prodcode, Uid);
        }

        /// <summary>
        /// Fills each item's available quantity from the product's stock.
        /// </summary>
        public static void Set_AutoValQ(string order, string code)
        {
            JuNi_Cal("6", order, code, Uid);
        }

        public static Task SetImageSource(Image image, string url)
        {
            image.Source = new UriImageSource { Uri = new Uri(url) };
            return Task.CompletedTask;
        }
    }
}
