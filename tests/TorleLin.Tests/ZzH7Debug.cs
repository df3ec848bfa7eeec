using System.IO;
using Host;
using Xunit;
namespace TorleLin.Tests
{
    [Collection("App")]
    public class ZzH7Debug
    {
        [Fact]
        public void Trace()
        {
            var log = "/tmp/h7/trace.txt";
            File.WriteAllText(log, "start\n");
            Phone.Start();
            File.AppendAllText(log, Phone.Screen);
            File.AppendAllText(log, Phone.SignIn("pat.jones@example.com", "Passw0rd!"));
            File.AppendAllText(log, "idle? " + Platform.IsIdle + "\n");
            File.AppendAllText(log, Phone.Answer("No"));
            File.AppendAllText(log, "idle? " + Platform.IsIdle + "\n");
            for (int i = 0; i < 5; i++) { Platform.Do("wait 0.5"); File.AppendAllText(log, "--" + i + " idle " + Platform.IsIdle + " loop " + Platform.Loop.IsIdle(300) + "\n" + Phone.Screen); }
        }
    }
}
