// The INTEX report shell's part for AB55AV95, and no more: builds dicParamater from settings,
// shows the document in a window, and builds each row that it hands on, one after another on
// one background thread, with the Tracer's lines and the status lines on the console.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using ReflectionStudio.Core.Common;
using ReflectionStudio.Core.Events;
using WPFExcelReport;

namespace AB55AV95Host
{
    public static class Program
    {
        static readonly BlockingCollection<Action> jobs = new BlockingCollection<Action>();
        static int totalJobs;
        static int finishedJobs;

        [STAThread]
        public static void Main()
        {
            Trace.Listeners.Add(new ConsoleTraceListener());
            // The OracleConnection only makes the commands; the report server runs them.
            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            dicParamater["OracleDB"] = new OracleConnection(Setting("INTEX_ORACLE"));
            dicParamater["proxy"] = new IntexReptServBLClient();
            dicParamater["Company"] = Setting("INTEX_COMPANY");
            dicParamater["ExcelFile"] = Setting("INTEX_EXCELFILE");

            EventDispatcher.Instance.OnUIMessage += OnUIMessage;
            EventDispatcher.Instance.OnStatusChange += OnStatusChange;
            Thread worker = new Thread(() =>
            {
                foreach (Action job in jobs.GetConsumingEnumerable())
                {
                    job();
                }
            });
            worker.IsBackground = true;
            worker.Start();

            AB55AV95 document = new AB55AV95();
            document.SetUp(dicParamater);
            new Application().Run(new Window { Title = document.Name, Content = document });
        }

        static string Setting(string name)
        {
            return Environment.GetEnvironmentVariable(name) ?? "";
        }

        // The message names the data class; its arguments are the row, the OracleConnection and the proxy.
        static void OnUIMessage(object sender, UIMessageEventArgs e)
        {
            DataRow row = (DataRow)e.Args[0];
            Type type = typeof(BaseFunction).Assembly.GetType("WPFExcelReport." + e.Name);
            BaseFunction data = (BaseFunction)Activator.CreateInstance(type, e.Args[1], e.Args[2]);
            Interlocked.Increment(ref totalJobs);
            jobs.Add(() =>
            {
                data.ThreadID = Thread.CurrentThread.ManagedThreadId;
                data.BuildABPOS(row);
            });
        }

        static void OnStatusChange(object sender, StatusEventArgs e)
        {
            string message = e.Message;
            if (message.Contains("<-FinishedJobs->"))
            {
                message = message.Replace("<-FinishedJobs->", Interlocked.Increment(ref finishedJobs).ToString())
                    .Replace("<-TotalJobs->", totalJobs.ToString());
            }
            Console.WriteLine(message);
        }
    }
}
