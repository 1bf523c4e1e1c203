// Does the HL7 engine's part for one message: parse the file named on the command line and hand
// it to the plug-in, as the engine would.
using IxviTra.Adapter.BizComponent.Base;
using IxviTra.Adapter.BizComponent.RAS;
using NHapi.Base.Model;
using NHapi.Base.Parser;
using System;
using System.IO;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- MESSAGE_FILE");
                return 2;
            }
            try
            {
                IMessage message = new PipeParser().Parse(File.ReadAllText(args[0]));
                IBizComponent component = new BizComponent_RAS();
                string result = component.DoProcess(message);
                Console.WriteLine(string.IsNullOrEmpty(result) ? "The message was accepted." : result);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("{0}: {1}", e.GetType().FullName, e.Message);
                return 1;
            }
        }
    }
}
