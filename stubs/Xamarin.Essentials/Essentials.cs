// Stand-in for Xamarin.Essentials (the served package throws off-device for these members).
// Preferences live in a file in the user's home folder, so settings survive a restart; Email is
// the phone's mail composer: it writes the message into the Outbox folder there and says where.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object sync = new object();

        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "preferences.txt");

        static Dictionary<string, string> Load()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
            {
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    var split = line.IndexOf('=');
                    if (split > 0)
                        values[line.Substring(0, split)] = line.Substring(split + 1);
                }
            }
            return values;
        }

        static string Read(string key)
        {
            lock (sync)
                return Load().TryGetValue(key, out var value) ? value : null;
        }

        static void Store(string key, string value)
        {
            lock (sync)
            {
                var values = Load();
                values[key] = value;
                File.WriteAllLines(FilePath, values.Select(x => x.Key + "=" + x.Value));
            }
        }

        public static bool Get(string key, bool defaultValue) => Read(key) is string v ? bool.Parse(v) : defaultValue;

        public static int Get(string key, int defaultValue) => Read(key) is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static string Get(string key, string defaultValue) => Read(key) ?? defaultValue;

        public static void Set(string key, bool value) => Store(key, value.ToString());

        public static void Set(string key, int value) => Store(key, value.ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Xamarin.Essentials removes the key when a null string is set, but this stub stores an
        /// empty string instead, so a later Get returns "" rather than the default value.
        /// </summary>
        public static void Set(string key, string value) => Store(key, value ?? string.Empty);
    }

    public static class AppInfo
    {
        static Version version = (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName().Version;

        public static string VersionString => version.ToString(3);

        public static string BuildString => version.Revision.ToString(CultureInfo.InvariantCulture);
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            var outbox = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Outbox");
            Directory.CreateDirectory(outbox);
            var file = Path.Combine(outbox, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff", CultureInfo.InvariantCulture) + ".eml");
            File.WriteAllText(file, "To: " + string.Join(", ", message.To ?? new List<string>()) + Environment.NewLine
                + "Subject: " + message.Subject + Environment.NewLine + Environment.NewLine + message.Body);
            Console.WriteLine("Mail composed: " + file);
            return Task.CompletedTask;
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
