using System;
using NASA.PROCNASA.BusinessLayer;

namespace BraviLinHost
{
    /// <summary>
    /// Does the scheduler's part for BraviLin: its own command line, joined by spaces, is the
    /// option's argument string, and the current folder is the settings folder.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var response = (CLS_ServerZeroClient.Response)new BraviLin.CLS_Execute().ExecuteOption("1", string.Join(" ", args), Environment.CurrentDirectory);
            Console.WriteLine("OK: " + response.OK);
            Console.WriteLine("Description: " + response.Description);
            Console.WriteLine("Data: " + response.Data);
            return response.OK ? 0 : 1;
        }
    }
}
