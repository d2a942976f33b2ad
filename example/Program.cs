using System;
using System.Collections.Generic;
using System.Data.OracleClient;
using System.Windows;
using System.Windows.Controls;
using CommonFunction;
using ReflectionStudio.Core.Events;
using WPFExcelReport;

// The host's part, and no more: it sets up the report screen, shows it in a window, and shows the
// status messages below it. Errors go to the console.
static class Program
{
    [STAThread]
    static void Main()
    {
        TextBlock status = new TextBlock();
        EventDispatcher.Instance.OnStatusChange += (sender, e) => status.Text = e.Message;
        ELNOVIK report = new ELNOVIK();
        report.SetUp(new Dictionary<string, object>
        {
            { "OracleDB", new OracleConnection(Environment.GetEnvironmentVariable("ORACLE_DB") ?? "") },
            { "proxy", new IntexReptServBLClient() },
            { "Company", "ZENVAREL" },
            { "ExcelFile", @"ZENVAREL\ZENVARELInventory.xls" },
        });
        DockPanel panel = new DockPanel();
        DockPanel.SetDock(status, Dock.Bottom);
        panel.Children.Add(status);
        panel.Children.Add(report);
        new Application().Run(new Window { Title = report.Title, Content = panel });
    }
}
