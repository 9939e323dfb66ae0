// The phone's console: starts the app and reads the user's commands (see README).
using System;
using System.Globalization;

namespace Phone
{
    static class Program
    {
        static void Main()
        {
            var api = Environment.GetEnvironmentVariable("MYVEHICLES_API") ?? "http://127.0.0.1:5080";
            var phone = PhoneHost.Start(api.TrimEnd('/'));
            Console.Write(phone.Show());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                try
                {
                    switch (words[0])
                    {
                        case "tap": phone.Tap(int.Parse(words[1])); break;
                        case "type": phone.Type(int.Parse(words[1]), words.Length > 2 ? words[2] : ""); break;
                        case "date": phone.Date(int.Parse(words[1]), DateTime.ParseExact(words[2], "yyyy-MM-dd", CultureInfo.InvariantCulture)); break;
                        case "pick": phone.Pick(int.Parse(words[1]), int.Parse(words[2])); break;
                        case "back": phone.Back(); break;
                        case "yes": phone.Answer(true); break;
                        case "no": phone.Answer(false); break;
                        case "show": break;
                        // Quitting only sends OnSleep before the process exits, and the app gets
                        // no further lifecycle call.
                        case "quit": phone.Sleep(); return;
                        default: Console.WriteLine("commands: tap N | type N text | date N yyyy-MM-dd | pick N index | back | yes | no | show | quit"); continue;
                    }
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is InvalidOperationException)
                {
                    Console.WriteLine(e.Message);
                }
                Console.WriteLine("----");
                Console.Write(phone.Show());
            }
        }
    }
}
