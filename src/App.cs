using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OracleClient;
using System.Windows;
using INTEX.DataBase.Tools;

namespace WPFExcelReport
{
    /// <summary>
    /// Starts the purchase-receipt statistics screen with the settings of App.config.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            var settings = ConfigurationManager.AppSettings;
            var dicParamater = new Dictionary<string, object>();
            // Never opened: commands are built on it and run by the report service.
            dicParamater["OracleDB"] = new OracleConnection(settings["OracleDB"]);
            dicParamater["proxy"] = new IntexReptServBLClient(settings["proxy"]);
            dicParamater["Company"] = settings["Company"];
            dicParamater["ExcelFile"] = settings["ExcelFile"];
            dicParamater["ROOTDRIVE"] = settings["ROOTDRIVE"];
            VALRITRA document = new VALRITRA();
            document.SetUp(dicParamater);
            new App().Run(new Window { Title = document.Name, Content = document });
        }
    }
}
