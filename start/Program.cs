// Starts TelneRex as tapping its icon does: the device stand-in runs the launcher activity. Then each
// line read is one command of the person at the screen, and the screen is shown after it.
using System;
using Android;
using Xamarin.Forms.Platform.Android;

using var device = new AndroidDevice();
device.Launch(typeof(TelneRex.Droid.MainActivity).Assembly);
Console.WriteLine(Screen.Current.Show());
Console.WriteLine("commands: " + Screen.Commands);
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    Console.WriteLine("> " + line);
    try
    {
        Console.WriteLine(Screen.Current.Do(line));
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.Message);
    }
}
