/*
 * Holds one BA_useraccess row as strings plus an integer IDX; setDevMode fills it, leaving empty
 * strings and IDX 0 when no row matches.
 */
namespace TelneRex
{
    public class Login_User_Info
    {
        public string IDNUMBER { get; set; }
        public string USERNAME { get; set; }

        public string DBIP { get; set; }

        public string DBPORT { get; set; }

        public string DBID { get; set; }

        public string DBPASS { get; set; }

        public string DBNAME { get; set; }

        public int IDX { get; set; }
    }
}
