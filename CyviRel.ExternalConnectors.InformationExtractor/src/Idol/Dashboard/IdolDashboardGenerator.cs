/*
 * Builds the HTML status dashboard for an IDOL-backed service instance from data read through an
 * IIdolDashboardDataProvider. CreateInstanceDashboard is the entry point: it stacks an optional
 * warning panel and a description panel, then either a fallback panel when the provider is null or
 * a statistics table plus a diagnostic message list read from the provider's DashboardData. Each
 * panel's HTML is written into a StringWriter through HtmlTextWriter, or into a StringBuilder, and
 * then wrapped in DashboardCustomContent. The warning panel builder is public and can also be used
 * on its own.
 */
namespace CyviRel.ExternalConnectors.InformationExtractor.Idol.Dashboard
{
    using System;
    using System.IO;
    using System.Web.UI;
    using CyviRel.VAF.Configuration.Domain.Dashboards;
    using System.Collections.Generic;
    using System.Web;
    using System.Net;
    using System.Text;
    using CyviRel.Extensibility.Framework.IntelligenceServices;

    public static class IdolDashboardGenerator
    {
        /// <summary>
        /// Panels appear in the order they are added: the warning (only when warningMessage has
        /// non-whitespace text), the description, then the provider panels. A null provider is
        /// treated as a failed connection, so no provider member is read in that branch.
        /// </summary>
        public static StatusDashboard CreateInstanceDashboard(IIdolDashboardDataProvider provider, string description = "", string warningMessage = "")
        {
            StatusDashboard statusDashboard = new StatusDashboard();

            if (!string.IsNullOrWhiteSpace(warningMessage))
            {
                statusDashboard.Contents.Add(CreateWarningPanel(warningMessage));
            }

            // The description panel is added even when description is left at its empty default.
            statusDashboard.Contents.Add(CreateStatusPanel("Description", description));

            // Add Service-specific panels
            if (provider == null)
            {
                // If the provider is null, i.e. the connection failed, add a simple status panel
                statusDashboard.Contents.Add(CreateNoProviderPanel());
            }
            else
            {
                // Statistics of the current session / instance
                statusDashboard.Contents.Add(CreateStatisticsPanel(provider));
                // Message Queue
                statusDashboard.Contents.Add(CreateMsgQueuePanel(provider));
            }

            // The refresh interval is taken from the shared intelligence-service dashboard default
            // rather than set here.
            statusDashboard.RefreshInterval = IntelligenceServiceDashboardGenerator.DefaultRefreshInterval;
            return statusDashboard;
        }

        /// <summary>
        /// The body is placed into the panel unchanged, so callers pass text or markup ready for
        /// display.
        /// </summary>
        private static DashboardPanel CreateStatusPanel(string title, string body)
        {
            return new DashboardPanel
            {
                Title = title,
                InnerContent = new DashboardCustomContent(body)
            };
        }

        private static DashboardPanel CreateNoProviderPanel()
        {
            string message = "The service is not started because it is not enabled or the configuration is invalid.";
            return CreateStatusPanel("Service Not Available", message);
        }

        /// <summary>
        /// Requires a non-null provider whose CustomConfiguration and LoggingConfiguration are set,
        /// because both are dereferenced when the rows are built.
        /// </summary>
        private static DashboardPanel CreateStatisticsPanel(IIdolDashboardDataProvider provider)
        {
            var statsPanel = new DashboardPanel { Title = "Current Period Statistics" };
            StringWriter innerText = new StringWriter();
            using (HtmlTextWriter html = new HtmlTextWriter(innerText))
            {
                // list the statistics to include:
                var stats = new List<Tuple<string, string>>()
                {
                    new Tuple<string, string>("Period Started", provider.DashboardData.CreatedDateTime.ToString()),
                    new Tuple<string, string>("Number of Completed Tasks", provider.DashboardData.Counter.ToString()),
                    new Tuple<string, string>("Average Number of Tasks per Day", Convert.ToInt32(provider.DashboardData.UsagePerDay()).ToString()),
                    new Tuple<string, string>("Average Task Time", Math.Round(provider.DashboardData.AvgDuration, 3).ToString() + " seconds"),
                    new Tuple<string, string>("Most Recent Task Completed", provider.DashboardData.MostRecentAccessDateTime.ToString() + " (" + Math.Round((DateTime.Now - provider.DashboardData.MostRecentAccessDateTime).TotalHours, 2).ToString() + " hours ago)")
                };
                // The log file row is added only when logging is enabled, so it is always the last
                // row of the table.
                if (provider.CustomConfiguration.LoggingConfiguration.Enabled)
                {
                    stats.Add(new Tuple<string, string>("Logging to", provider.DashboardData.LogFile));
                }

                // generate HTML, table with each stat in its own row
                html.RenderBeginTag(HtmlTextWriterTag.Table);
                // Each label/value pair becomes one row of two cells, and WriteEncodedText
                // HTML-encodes both texts.
                foreach (var stat in stats)
                {
                    html.RenderBeginTag(HtmlTextWriterTag.Tr); //begin row
                    // AddStyleAttribute applies to the next tag rendered, which is the label cell
                    // and not the row, so the label column is at least 250px wide.
                    html.AddStyleAttribute("min-width", "250px");
                    html.RenderBeginTag(HtmlTextWriterTag.Td);
                    html.WriteEncodedText(stat.Item1);
                    html.RenderEndTag(); // label column
                    html.RenderBeginTag(HtmlTextWriterTag.Td);
                    html.WriteEncodedText(stat.Item2);
                    html.RenderEndTag(); // value column
                    html.RenderEndTag(); // end row
                }
                html.RenderEndTag();
            }

            // The StringWriter still returns its accumulated text after the HtmlTextWriter that
            // wrapped it has been disposed.
            statsPanel.InnerContent = new DashboardCustomContent(innerText.ToString());
            return statsPanel;
        }

        private static DashboardPanel CreateMsgQueuePanel(IIdolDashboardDataProvider provider)
        {
            var msgPanel = new DashboardPanel();
            // The count in the title comes from QueueLength; for example, 20 gives "20 Most Recent
            // Diagnostic Log Messages".
            msgPanel.Title = provider.DashboardData.QueueLength.ToString() + " Most Recent Diagnostic Log Messages";

            StringBuilder sb = new StringBuilder("<div style='width:100%; background:white;'>");
            foreach (IntelligenceServiceDashboardMessage msg in provider.DashboardData.MsgQueue)
            {
                // The format uses a literal T between the date and time parts and ends with a
                // trailing space before the text is encoded.
                string date = msg.DateTime.ToString("yyyy-MM-ddTHH:mm:ss ");
                string text = msg.Message;
                try
                {
                    // Encoding comes before the replacements, because inserting <br/> first would
                    // leave it escaped as visible text. Tabs pass through HtmlEncode unchanged, so
                    // they can still be found and replaced afterwards.
                    date = WebUtility.HtmlEncode(date);
                    text = WebUtility.HtmlEncode(text);
                    // Replace NewLine with <br/> so multiline messages aren't compressed
                    // Replace tabs with a set number of space entities, since the encoding causes tabs to be ignored
                    text = text.Replace(Environment.NewLine, "<br/>");
                    text = text.Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;");


                    // The message block is appended only after every encoding step has succeeded.
                    // A message that throws is skipped entirely and the loop moves on to the next
                    // one.
                    sb.Append("<div><span style='color: gray;'>")
                        .Append(date)
                        .Append("</span><br/>")
                        .Append("<span style='color: black;'>")
                        .Append(text)
                        .Append("</span></div><br/>");
                }
                catch (Exception)
                {
                    // ignore
                }
            }
            // Closes the wrapper div opened in the StringBuilder constructor, so an empty queue
            // yields just an empty white div.
            sb.Append("</div>");

            msgPanel.InnerContent = new DashboardCustomContent(sb.ToString());
            return msgPanel;
        }

        /// <summary>
        /// Returns a panel with no title. The style attributes added before RenderBeginTag(Div)
        /// apply to the outer div.
        /// </summary>
        public static IDashboardContent CreateWarningPanel(string warning)
        {
            StringWriter innerText = new StringWriter();
            using (HtmlTextWriter html = new HtmlTextWriter(innerText))
            {
                html.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, "#f1f1f1"); // light grey
                html.AddStyleAttribute(HtmlTextWriterStyle.Padding, "6px 12px");
                html.AddStyleAttribute(HtmlTextWriterStyle.Color, "black");
                html.AddStyleAttribute(HtmlTextWriterStyle.FontSize, "13px");
                html.AddStyleAttribute(HtmlTextWriterStyle.FontWeight, "400");
                // generate HTML
                html.RenderBeginTag(HtmlTextWriterTag.Div);
                // These class and style attributes attach to the empty span rendered next, which
                // shows the warning icon.
                html.AddAttribute(HtmlTextWriterAttribute.Class, "ui-icon ui-icon-medium ui-icon-warning-alt");
                html.AddStyleAttribute(HtmlTextWriterStyle.Margin, "0 6px 0 0");
                html.AddStyleAttribute(HtmlTextWriterStyle.VerticalAlign, "middle");
                html.AddStyleAttribute("line-height", "24px"); 
                html.RenderBeginTag(HtmlTextWriterTag.Span);
                html.RenderEndTag();
                // The second span holds the encoded warning text. Both spans share middle
                // alignment and a 24px line height so that the icon and the text line up.
                html.AddStyleAttribute(HtmlTextWriterStyle.VerticalAlign, "middle");
                html.AddStyleAttribute("line-height", "24px");
                html.RenderBeginTag(HtmlTextWriterTag.Span);
                html.WriteEncodedText(warning);
                html.RenderEndTag();
                // Closes the outer div. The text span was already closed by the RenderEndTag just
                // above.
                html.RenderEndTag();
            }

            return new DashboardPanel()
            {
                InnerContent = new DashboardCustomContent(innerText.ToString())
            };
        }
    }
}
