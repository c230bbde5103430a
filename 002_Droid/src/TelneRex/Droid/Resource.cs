/*
 * Declares integer identifiers for the app's XML resources, nested as classes inside the partial
 * Resource class. Xml's static constructor has the Android runtime's ResourceIdManager update id
 * values when the class is initialized.
 */
namespace TelneRex.Droid
{
    public partial class Resource
    {
        public partial class Styleable
        {
            /// <summary>
            /// The private constructor keeps this nested class from being instantiated from
            /// outside.
            /// </summary>
            Styleable()
            {

            }
        }
        public class Xml
        {
            public const int file_paths = 2131820544;
            public const int image_share_filepaths = 2131820545;
            public const int network_security_config = 2131820546;
            public const int standalone_badge = 2131820547;
            public const int standalone_badge_gravity_bottom_end = 2131820548;
            public const int standalone_badge_gravity_bottom_start = 2131820549;
            public const int standalone_badge_gravity_top_start = 2131820550;
            public const int standalone_badge_offset = 2131820551;
            public const int xamarin_essentials_fileprovider_file_paths = 2131820552;
            /// <summary>
            /// Const fields are inlined at compile time, so reading one does not by itself run this
            /// constructor.
            /// </summary>
            static Xml()
            {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            Xml()
            {

            }
        }
    }
}
