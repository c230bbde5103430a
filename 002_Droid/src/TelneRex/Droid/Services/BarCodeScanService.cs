/*
 * ScanService subclass for Android whose ScanAsync completes with a null result.
 */
using TelneRex.Services;
using System.Threading.Tasks;

namespace TelneRex.Droid.Services
{

    public class BarCodeScanService : ScanService
    {

        public async Task<string> ScanAsync()
        {
            return null;
        }
    }
}
