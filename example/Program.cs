using System;
using System.Threading;
using Quest.Compare.General.Sys;
using Quest.Compare.General.SysInterfaces;

namespace Quest.Compare.General.Sys.Example
{
    /// <summary>
    /// Uses the library the way a caller would and prints what it gives.
    /// </summary>
    public static class Program
    {
        private class CountCommand : ProgressiveCommand
        {
            public CountCommand(params object[] aoCmdData) : base(aoCmdData)
            {
            }

            protected override ExecuteResult CommandExecution(ICommandQueue icmdqueue)
            {
                Console.WriteLine("command runs with " + GetCommandAgrs()[0]);
                return ExecuteResult.CommandSuccessful;
            }
        }

        public static void Main()
        {
            // A command queue on its worker thread.
            using (CommandQueue cmdqueue = new CommandQueue("example"))
            {
                ManualResetEvent eventEmpty = new ManualResetEvent(false);
                cmdqueue.QueueEmpty += delegate { eventEmpty.Set(); };
                CountCommand cmd = new CountCommand("data");
                cmd.Stop += (s, e) => Console.WriteLine("command stopped, error: " + (e.ErrorException == null ? "none" : e.ErrorException.Message));
                cmdqueue.Open();
                cmdqueue.Enqueue(cmd);
                eventEmpty.WaitOne(10000);
                Console.WriteLine("state: " + cmd.GetState().GetType().Name);
            }

            // Edit distance of two strings.
            int[] anFirst, anSecond;
            string sFirst = "kitten", sSecond = "sitting";
            int nDistance = StrCompareByWagner.Compare(ref sFirst, ref sSecond, 1, out anFirst, out anSecond);
            Console.WriteLine("distance kitten/sitting: " + nDistance);

            // Sizes as text.
            Console.WriteLine("3 MB as text: " + TextWorker.IntToKbOrMb(3 * 1024 * 1024));

            // A key written by its text, read with its raw type and exported.
            string sKey = @"HKEY_CURRENT_USER\Software\QuestSysExample";
            RegistryHelperA.SetValue(sKey, "Greeting", "hello", true);
            int nType;
            Console.WriteLine("registry value: " + RegistryHelper.QueryValue(sKey, "Greeting", out nType) + " (type " + nType + ")");
            using (Microsoft.Win32.RegistryKey registryKey = RegistryHelper.OpenKey(sKey))
                Console.WriteLine("exported: " + RegistryXmlExporter.Export(registryKey));
            RegistryHelperA.DeleteKey(sKey, true);

            // The error text with its level headers.
            Console.WriteLine(ErrorSystem.GetFullExceptionText(new InvalidOperationException("outer", new Exception("inner"))));
        }
    }
}
