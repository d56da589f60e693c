// Stand-in for the server's administrator dashboard types: panels render themselves as HTML.
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace CyviRel.VAF.Configuration.Domain.Dashboards
{
	/// <summary>
	/// Dashboard content; ToString gives its HTML.
	/// </summary>
	public interface IDashboardContent
	{
	}

	public class DashboardCustomContent : IDashboardContent
	{
		private readonly string html;

		public DashboardCustomContent(string html)
		{
			this.html = html;
		}

		public override string ToString()
		{
			return html;
		}
	}

	public class DashboardPanel : IDashboardContent
	{
		public string Title { get; set; }

		public IDashboardContent InnerContent { get; set; }

		public override string ToString()
		{
			var title = string.IsNullOrEmpty(Title) ? "" : "<h3>" + WebUtility.HtmlEncode(Title) + "</h3>";
			return "<div class='panel'>" + title + InnerContent + "</div>";
		}
	}

	public class StatusDashboard
	{
		public List<IDashboardContent> Contents { get; } = new List<IDashboardContent>();

		/// <summary>
		/// Seconds between refreshes of the page.
		/// </summary>
		public int RefreshInterval { get; set; }

		public override string ToString()
		{
			return "<div class='dashboard' data-refresh='" + RefreshInterval + "'>" + string.Concat(Contents.Select(x => x.ToString())) + "</div>";
		}
	}
}
