using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
#if LEGACY
using TelneRex.Service;
#endif
using MySqlConnector;

namespace TelneRex
{
    public partial class App : Application
    {

        /// <summary>
        /// Holds the account read by setDevMode; stays null until that method has run.
        /// </summary>
        public static Login_User_Info Login_User_Info { get; private set; }

#if LEGACY
        public App()
        {
            // Turns on the experimental Shapes feature; this has to happen before
            // InitializeComponent builds any page.
            Device.SetFlags(new[] { "Shapes_Experimental" });

            DataTemplateExtensions.GetHandlers();
            InitializeComponent();
            
            // The five DB settings come from the platform IConfig service and go to the first page
            // unchanged.
            var config = DependencyService.Get<IConfig>();
            string Config_DBIP = config.Get("DBIP");
            string Config_DBPort = config.Get("DBPort");
            string Config_DBID = config.Get("DBID");
            string Config_DBPassword = config.Get("DBPassword");
            string Config_DBName = config.Get("DBName");

            MainPage = new NavigationPage(new Page_FirstPage(Config_DBIP, Config_DBPort, Config_DBID, Config_DBPassword, Config_DBName));
       
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
#endif

        /// <summary>
        /// Connects with the given settings and loads the BA_useraccess row whose IDX matches
        /// UserSelectIdx into Login_User_Info.
        /// </summary>
        public static void setDevMode(string Config_DBIP, string Config_DBPort, string Config_DBID, string Config_DBPassword, string Config_DBName, int UserSelectIdx)
        {
            // Values are joined into the string as they are, so a ';' inside any of them would
            // split off an extra connection option.
            string connStrBuilder = @"server=" + Config_DBIP + ";port=" + Config_DBPort + ";uid=" + Config_DBID + ";pwd=" + Config_DBPassword + ";database=" + Config_DBName + ";charset = utf8; ";
            // Disposed on return or throw, which also closes the reader and frees the pooled connection.
            using MySqlConnection connection = new MySqlConnection(connStrBuilder);

            string strMem = "SELECT * FROM BA_useraccess WHERE IDX=@IDX";
            MySqlCommand cmdMem = new MySqlCommand(strMem, connection);
            // The IDX is bound as a parameter instead of being concatenated into the SQL.
            cmdMem.Parameters.AddWithValue("@IDX", UserSelectIdx);

            MySqlDataReader dr;
            connection.Open();
            dr = cmdMem.ExecuteReader();

            // Defaults of empty strings and IDX 0 are what remain when no row matches.
            Login_User_Info = new Login_User_Info();

            Login_User_Info.IDNUMBER = "";
            Login_User_Info.USERNAME = "";
            Login_User_Info.DBIP = "";
            Login_User_Info.DBPORT = "";
            Login_User_Info.DBID = "";
            Login_User_Info.DBPASS = "";
            Login_User_Info.DBNAME = "";

            Login_User_Info.IDX = 0;

            // If several rows match, the last one read wins.
            while (dr.Read())
            {
                Login_User_Info.IDNUMBER = dr["IDNUMBER"].ToString();
                Login_User_Info.USERNAME = dr["USERNAME"].ToString();
                Login_User_Info.DBIP = dr["DBIP"].ToString();
                Login_User_Info.DBPORT = dr["DBPORT"].ToString();
                Login_User_Info.DBID = dr["DBID"].ToString();
                Login_User_Info.DBPASS = dr["DBPASS"].ToString();
                Login_User_Info.DBNAME = dr["DBNAME"].ToString();

                // Throws if the IDX column cannot be parsed as an Int32.
                Login_User_Info.IDX = System.Int32.Parse(dr["IDX"].ToString());

            }
        }

    }

}
