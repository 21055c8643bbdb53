// Stand-in for the outside library ReflectionStudio.Core, which no registry serves: only the
// members that the purchase-receipt screen calls.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ReflectionStudio.Components.UserControls
{
    /// <summary>Base of the documents that the host shows; SetUp hands them the host's settings.</summary>
    public class DocumentBase : UserControl
    {
        public virtual void SetUp(Dictionary<string, object> dicParamater)
        {
        }
    }
}

namespace Labs.Filtering
{
    public class FilteringDataGrid : DataGrid
    {
    }
}

namespace ReflectionStudio.Core.Events
{
    public static class Tracer
    {
        /// <summary>Writes the message and the exception to standard error.</summary>
        public static void Error(string message, Exception exception)
        {
            Console.Error.WriteLine(message + Environment.NewLine + exception);
        }
    }
}

namespace ReflectionStudio.Core.Helpers
{
    public static class PathHelper
    {
        /// <summary>The folder the program runs from.</summary>
        public static string ApplicationPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }

    /// <summary>Shows the wait cursor over the element until disposed.</summary>
    public class LongOperation : IDisposable
    {
        private readonly FrameworkElement element;
        private readonly Cursor previous;

        public LongOperation(FrameworkElement element, string message)
        {
            this.element = element;
            previous = element.Cursor;
            element.Cursor = Cursors.Wait;
        }

        public void Dispose()
        {
            element.Cursor = previous;
        }
    }
}
