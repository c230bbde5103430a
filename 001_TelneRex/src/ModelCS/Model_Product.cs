/*
 * Holds one product as named values: codes, names and the shape as strings, and four quantities as
 * ints (All_Q, Main_Q, Online_Q, Rackni_Q). Each is set from the constructor argument at the same
 * position.
 */
namespace TelneRex.ModelCS
{
    /// <summary>
    /// One product of JuNi_Cal '1', named as Search_Product's sorting map reads it.
    /// </summary>
    public class Model_Product
    {
        /// <summary>
        /// The 14 arguments map one to one in the order shown. Quantities must already be parsed to
        /// int by the caller, since the constructor converts nothing.
        /// </summary>
        public Model_Product(string prodcode, string brand, string maincategory, string prodname, string barcode, string speccode, string shape, string companyname, int all_q, int main_q, int online_q, string location, string rackni_l, int rackni_q)
        {
            Prodcode = prodcode;
            Brand = brand;
            Maincategory = maincategory;
            Prodname = prodname;
            Barcode = barcode;
            Speccode = speccode;
            Shape = shape;
            Companyname = companyname;
            All_Q = all_q;
            Main_Q = main_q;
            Online_Q = online_q;
            Location = location;
            Rackni_L = rackni_l;
            Rackni_Q = rackni_q;
        }

        public string Prodcode { get; set; }
        public string Brand { get; set; }
        public string Maincategory { get; set; }
        public string Prodname { get; set; }
        public string Barcode { get; set; }
        public string Speccode { get; set; }
        public string Shape { get; set; }
        public string Companyname { get; set; }
        /// <summary>
        /// Int properties compare as numbers, so 9 sorts before 10, where the same digits held as
        /// strings would put "10" first.
        /// </summary>
        public int All_Q { get; set; }
        public int Main_Q { get; set; }
        public int Online_Q { get; set; }
        public string Location { get; set; }
        public string Rackni_L { get; set; }
        public int Rackni_Q { get; set; }
    }
}
