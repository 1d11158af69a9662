using System;
using System.IO;
using Legacy.Request;
using UniversalQuery.Validation;

namespace Example
{
    /// <summary>
    /// Loads a claim package (.zip, or the request .xml of an unpacked one), prints its messages and
    /// saves it again as a zip: dotnet run --project example -- example/sample.zip claim.zip
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: Example <claim.zip|request.xml> [output.zip]");
                return 2;
            }

            RequestModel model;
            MsgList messages = RequestModelSerializer.Instance.TryDeserialize(Path.GetFullPath(args[0]), out model);
            Console.WriteLine("{0}: {1} {2}, SNILS {3}", Path.GetFileName(args[0]), model.MainPerson.ThePerson.LastName,
                model.MainPerson.ThePerson.FirstName, model.MainPerson.SnilsNumbers);
            Print("Load", messages);

            var output = args.Length > 1 ? args[1] : RequestModel.GetFileName(model) + ".zip";
            using (var stream = File.Create(output))
                Print("Save", RequestModelSerializer.Instance.TrySerialize(stream, model));
            Console.WriteLine("Saved: {0}", output);
            return 0;
        }

        private static void Print(string step, MsgList messages)
        {
            Console.WriteLine("{0}: {1} message(s)", step, messages.Count);
            foreach (var message in messages.Sort())
                Console.WriteLine("  {0}", message);
        }
    }
}
