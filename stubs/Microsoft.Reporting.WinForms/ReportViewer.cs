// Stand-in for the ReportViewer WinForms control (Microsoft.Reporting.WinForms): Windows-only, not served by NuGet
// for net48 here. Holds what the report forms (003) call. The viewer is a plain Control that draws nothing;
// its LocalReport holds the data sources, parameters and embedded report name it is given, and renders nothing,
// so SubreportProcessing is never raised.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public class ReportViewer : Control
    {
        public LocalReport LocalReport { get; } = new LocalReport();
        public ServerReport ServerReport { get; } = new ServerReport();
        public void RefreshReport() { }
    }

    public class ServerReport
    {
        public string BearerToken { get; set; }
    }

    public class LocalReport
    {
        readonly Dictionary<string, ReportParameter> parameters = new Dictionary<string, ReportParameter>();

        public string ReportEmbeddedResource { get; set; }
        public Collection<ReportDataSource> DataSources { get; } = new Collection<ReportDataSource>();
        public event EventHandler<SubreportProcessingEventArgs> SubreportProcessing;

        public void SetParameters(ReportParameter parameter)
        {
            if (parameter == null) throw new ArgumentNullException(nameof(parameter));
            parameters[parameter.Name] = parameter;
        }
    }

    public class ReportDataSource
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values = new List<string> { value };
        }

        public string Name { get; private set; }
        public IList<string> Values { get; private set; }
    }

    public class SubreportProcessingEventArgs : EventArgs
    {
        public Collection<ReportDataSource> DataSources { get; } = new Collection<ReportDataSource>();
        public IDictionary<string, ReportParameter> Parameters { get; } = new Dictionary<string, ReportParameter>();
    }
}
