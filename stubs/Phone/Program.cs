// The phone stand-in's console: the app's storage is a folder of its own (the first argument, or
// .elravia-phone in the user's home), then each line of standard input is one command.
using System;
using System.IO;

var storage = args.Length > 0 ? Path.GetFullPath(args[0])
    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".elravia-phone");
Directory.CreateDirectory(Path.Combine(storage, "Documents"));
Environment.SetEnvironmentVariable("HOME", storage);
Console.WriteLine("Phone storage: " + storage);

var phone = new Phone.Phone();
try
{
    Console.Write(phone.Start());
    string line;
    while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
    {
        if (Console.IsInputRedirected)
            Console.WriteLine("> " + line);
        Console.Write(phone.Command(line));
    }
}
catch (Exception ex)
{
    Console.WriteLine("The app stopped: " + ex);
    return 1;
}
return 0;
