using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace INTEX.DataBase.Tools
{
    /// <summary>
    /// Base of the Excel reports: the template, the folder and file the report is saved to, the
    /// source data and the Excel agent that writes it.
    /// </summary>
    public abstract class BaseReport
    {
        public string Root;
        public string Standard;
        public string TemplatePath;
        public string destfolder;
        public string filename;
        public string PrintType;
        public string year = DateTime.Now.Year.ToString();
        public string month = DateTime.Now.Month.ToString();
        public ExcelAgent exAgent;
        public DataSet dsSource;

        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, object> dicParamater)
        {
        }

        /// <summary>
        /// Creates root\department when missing and returns it.
        /// </summary>
        public string SetFolder(string root, string department)
        {
            string folder = Path.Combine(root, department);
            Directory.CreateDirectory(folder);
            return folder;
        }

        public abstract void WriteExcelReport(string fileType);
    }
}
