/*
 * Builds the HTML status dashboard of the matcher service from a provider's dashboard data. The
 * panels appear in a fixed order: an optional warning, the description, and then either a notice
 * that no provider exists or the statistics, the current and next build states, and recent log
 * messages. MatcherDashboardData holds the values the provider exposes, and
 * MatcherStateDashboardData describes one pattern build. Each panel is rendered to an HTML string
 * with HtmlTextWriter or a StringBuilder, and text taken from data is HTML-encoded before it is
 * inserted.
 */
using CyviRel.Extensibility.Framework.IntelligenceServices;
using CyviRel.VAF.Configuration.Domain.Dashboards;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.UI;

namespace CyviRel.ExternalConnectors.InformationExtractor.Matcher.Dashboard
{
    public class MatcherDashboardData : IntelligenceServiceDashboardData
    {
        /// <summary>
        /// Starts as the construction time. It is shown as the scheduled build only while NextState
        /// is null.
        /// </summary>
        public DateTime ScheduledBuildTime { get; set; } = DateTime.Now;
        public string LogFile { get; set; }
        public MatcherStateDashboardData CurrentState { get; set; }
        public MatcherStateDashboardData NextState { get; set; }
    }

    public static class MatcherDashboardGenerator
    {
        /// <summary>
        /// The warning panel is added only for non-blank text, while the description panel is
        /// always added, even when empty. A null provider yields one notice panel in place of the
        /// four data panels.
        /// </summary>
        public static StatusDashboard CreateInstanceDashboard(IMatcherDashboardDataProvider provider, string description = "", string warningMessage = "")
        {
            // Create the dashboard.
            var dashboard = new StatusDashboard();

            // Insert warning.
            if (!string.IsNullOrWhiteSpace(warningMessage))
                dashboard.Contents.Add(CreateWarningPanel(warningMessage));

            // Add description.
            dashboard.Contents.Add(CreateStatusPanel("Description", description));

            // Add statistical information.
            if (null == provider)
            {
                dashboard.Contents.Add(CreateNoProviderPanel());
            }
            else
            {
                dashboard.Contents.Add(CreateStatisticsPanel(provider));
                dashboard.Contents.Add(CreateStatePanel("Current State", provider.DashboardData.CurrentState));
                // A null NextState means no build is under way, so a one-row table with the
                // scheduled time is shown instead of a state table.
                if (null != provider.DashboardData.NextState)
                {
                    dashboard.Contents.Add(CreateStatePanel("Next State", provider.DashboardData.NextState));
                }
                else
                {
                    dashboard.Contents.Add(CreateTablePanel("Next State", new List<Tuple<string, string>>() {
                        Tuple.Create("Build Scheduled", provider.DashboardData.ScheduledBuildTime.ToString())
                    }));
                }
                dashboard.Contents.Add(CreateMsgQueuePanel(provider));
            }

            dashboard.RefreshInterval = IntelligenceServiceDashboardGenerator.DefaultRefreshInterval;

            return dashboard;
        }

        /// <summary>
        /// The body is wrapped as custom content as given; only table cells and warning text are
        /// encoded here.
        /// </summary>
        private static DashboardPanel CreateStatusPanel(
            string title,
            string body)
        {
            return new DashboardPanel()
            {
                Title = title,
                InnerContent = new DashboardCustomContent(body)
            };
        }
        private static DashboardPanel CreateNoProviderPanel()
        {
            var body = "The service is not started because it is not enabled or the configuration is invalid.";
            return CreateStatusPanel("Service Not Available", body);
        }

        private static DashboardPanel CreateStatisticsPanel(IMatcherDashboardDataProvider provider)
        {
            // Averages are shown rounded: usage per day goes through Convert.ToInt32, which rounds
            // fractional values to the nearest even integer (2.5 becomes 2, 3.5 becomes 4). Task
            // time keeps 3 decimals, and the hours since the last task keep 2 (90 minutes shows as
            // 1.5 hours ago).
            var rowData = new List<Tuple<string, string>>()
                {
                    Tuple.Create("Period Started", provider.DashboardData.CreatedDateTime.ToString()),
                    Tuple.Create("Number of Completed Tasks", provider.DashboardData.Counter.ToString()),
                    Tuple.Create("Average Number of Tasks per Day", Convert.ToInt32(provider.DashboardData.UsagePerDay()).ToString()),
                    Tuple.Create("Average Task Time", Math.Round(provider.DashboardData.AvgDuration, 3) + " seconds"),
                    Tuple.Create("Most Recent Task Completed", provider.DashboardData.MostRecentAccessDateTime + " (" +
                        Math.Round((DateTime.Now - provider.DashboardData.MostRecentAccessDateTime).TotalHours, 2) + " hours ago)")
                };
            // The log file row appears only when logging is enabled in the provider's custom
            // configuration.
            if (provider.CustomConfiguration.LoggingConfiguration.Enabled)
            {
                rowData.Add(Tuple.Create("Logging to", provider.DashboardData.LogFile));
            }
            return CreateTablePanel("Current Period Statistics", rowData);
        }

        /// <summary>
        /// A null state shows a single "Initializing" row. A state without BuildEnd shows
        /// "Rebuilding" with its start time only. A finished state adds the end time and the
        /// duration.
        /// </summary>
        private static DashboardPanel CreateStatePanel(
            string title,
            MatcherStateDashboardData stateData)
        {
            var rowData = new List<Tuple<string, string>>();
            if (null == stateData)
            {
                rowData.Add(Tuple.Create("Status", "Initializing"));
            }
            else
            {
                rowData.Add(Tuple.Create("Status", stateData.BuildEnd.HasValue ? "Ready" : "Rebuilding"));
                rowData.Add(Tuple.Create("Build Started", stateData.BuildStart.ToString()));
                if (stateData.BuildEnd.HasValue)
                {
                    rowData.Add(Tuple.Create("Build Completed", stateData.BuildEnd.ToString()));
                    // BuildEnd has a value inside this branch, so the -1 fallback does not apply.
                    // For example, a start at 10:00:00 and an end at 10:00:12.3456 show "12.346
                    // seconds".
                    rowData.Add(Tuple.Create("Build Time", Math.Round((stateData.BuildEnd - stateData.BuildStart)?.TotalSeconds ?? -1, 3) + " seconds"));
                }
                // A reached limit is marked after the count, e.g. "5000 (maximum)".
                rowData.Add(Tuple.Create("Number of Patterns", stateData.PatternCount + (stateData.LimitReached ? " (maximum)" : "")));
            }

            return CreateTablePanel(title, rowData);
        }

        /// <summary>
        /// Renders a two-column HTML table of label and value rows, with both cells encoded, and
        /// places it in a titled panel.
        /// </summary>
        private static DashboardPanel CreateTablePanel(
            string title,
            IEnumerable<Tuple<string, string>> rows)
        {
            var contentPanel = new DashboardPanel()
            {
                Title = title
            };
            using (var stringWriter = new StringWriter())
            using (var hw = new HtmlTextWriter(stringWriter))
            {
                const string cellMinWidthValue = "250px";
                hw.RenderBeginTag(HtmlTextWriterTag.Table);
                foreach (var row in rows)
                {
                    hw.RenderBeginTag(HtmlTextWriterTag.Tr);
                    // A style added with AddStyleAttribute is applied to the next RenderBeginTag
                    // only, so the minimum width goes on each row's label cell and not on the
                    // value cell.
                    hw.AddStyleAttribute("min-width", cellMinWidthValue);
                    hw.RenderBeginTag(HtmlTextWriterTag.Td);
                    hw.WriteEncodedText(row.Item1);
                    hw.RenderEndTag();
                    hw.RenderBeginTag(HtmlTextWriterTag.Td);
                    hw.WriteEncodedText(row.Item2);
                    hw.RenderEndTag();
                    hw.RenderEndTag();
                }
                hw.RenderEndTag();
                // The writer's text is read after the closing table tag has been rendered and
                // before the writers are disposed.
                contentPanel.InnerContent = new DashboardCustomContent(stringWriter.ToString());
            }
            return contentPanel;
        }

        private static DashboardPanel CreateMsgQueuePanel(IMatcherDashboardDataProvider provider)
        {
            var panel = new DashboardPanel();
            // The title shows the configured queue length, e.g. "20 Most Recent Diagnostic Log
            // Messages", whatever the number of messages actually present.
            panel.Title = provider.DashboardData.QueueLength + " Most Recent Diagnostic Log Messages";
            var stringBuilder = new StringBuilder("<div style='width:100%; background:white;'>");
            foreach (var message in provider.DashboardData.MsgQueue)
            {
                // The trailing space in the format string separates the timestamp from the
                // following markup.
                var messageDate = message.DateTime.ToString("yyyy-MM-ddTHH:mm:ss ");
                var messageText = message.Message;
                try
                {
                    // Encoding happens before the replacements so that the inserted <br/> tags and
                    // &nbsp; entities are not escaped themselves.
                    messageDate = WebUtility.HtmlEncode(messageDate);
                    messageText = WebUtility.HtmlEncode(messageText);
                    messageText = messageText.Replace(Environment.NewLine, "<br/>");
                    messageText = messageText.Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;");

                    stringBuilder.Append("<div><span style='color: gray;'>").Append(messageDate).Append("</span><br/>")
                                 .Append("<span style='color: black;'>").Append(messageText).Append("</span></div><br/>");
                }
                catch (Exception)
                {

                }
            }
            stringBuilder.Append("</div>");

            panel.InnerContent = new DashboardCustomContent(stringBuilder.ToString());
            return panel;
        }

        /// <summary>
        /// Produces an untitled panel holding a grey box with a warning icon span and the encoded
        /// warning text. Each group of style attributes is added just before the tag it belongs to,
        /// because the writer attaches pending attributes to the next tag it opens.
        /// </summary>
        public static IDashboardContent CreateWarningPanel(string warning)
        {
            var stringBuilder = new StringBuilder();
            using (var stringWriter = new StringWriter(stringBuilder))
            using (var hw = new HtmlTextWriter(stringWriter))
            {
                hw.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, "#f1f1f1");
                hw.AddStyleAttribute(HtmlTextWriterStyle.Padding, "6px 12px");
                hw.AddStyleAttribute(HtmlTextWriterStyle.Color, "black");
                hw.AddStyleAttribute(HtmlTextWriterStyle.FontSize, "13px");
                hw.AddStyleAttribute(HtmlTextWriterStyle.FontWeight, "400");
                hw.RenderBeginTag(HtmlTextWriterTag.Div);

                hw.AddAttribute(HtmlTextWriterAttribute.Class, "ui-icon ui-icon-medium ui-icon-warning-alt");
                hw.AddStyleAttribute(HtmlTextWriterStyle.Margin, "0 6px 0 0");
                hw.AddStyleAttribute(HtmlTextWriterStyle.VerticalAlign, "middle");
                hw.AddStyleAttribute("line-height", "24px");
                hw.RenderBeginTag(HtmlTextWriterTag.Span); // Span for icon
                hw.RenderEndTag();

                hw.AddStyleAttribute(HtmlTextWriterStyle.VerticalAlign, "middle");
                hw.AddStyleAttribute("line-height", "24px");
                hw.RenderBeginTag(HtmlTextWriterTag.Span); // Span for text
                hw.WriteEncodedText(warning);
                hw.RenderEndTag();

                hw.RenderEndTag(); // Div

                // The content is read inside the using blocks, after the closing div has been
                // rendered and before the writers are disposed.
                return new DashboardPanel()
                {
                    InnerContent = new DashboardCustomContent(stringWriter.ToString())
                };
            }
        }
    }

    /// <summary>
    /// State of one pattern build. BuildEnd stays null while the build runs, and LimitReached marks
    /// a PatternCount that hit its maximum.
    /// </summary>
    public class MatcherStateDashboardData
    {
        public DateTime BuildStart { get; set; }
        public DateTime? BuildEnd { get; set; }
        public long PatternCount { get; set; }
        public bool LimitReached { get; set; }
    }
}
