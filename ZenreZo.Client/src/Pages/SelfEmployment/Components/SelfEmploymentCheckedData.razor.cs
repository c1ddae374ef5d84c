/*
 * Renders a self-employment summary: a divider heading, a compact unpaginated table of the
 * activities in the selfEmploymentCommitent parameter that are not cancelled, and a certificate
 * link when a document identifier is present. The render tree is built by hand in BuildRenderTree.
 * Its output depends only on that parameter's state at render time, and rendering uses none of the
 * injected services.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using ZenreZo.Library.ServiceModels.SelfEmploymentCommitent;
using ZenreZo.Client.Services.SelfEmploymentApi;
using ZenreZo.Client.Utils;
using ZenreZo.Library.Models.ApiModels.BaseModel;

namespace ZenreZo.Client.Pages.SelfEmployment.Components;

public class SelfEmploymentCheckedData : ComponentBase
{
	/// <summary>
	/// Defaults to an empty response object so the first render has an instance to read before the
	/// parent supplies one; the table still reads Activities from it.
	/// </summary>
	[Parameter]
	public CheckEmploymentAndCommintentRes selfEmploymentCommitent { get; set; } = new CheckEmploymentAndCommintentRes();

	[Inject]
	private SelfEmploymentApiService selfEmploymentService { get; set; }

	[Inject]
	private NoticeHelper notice { get; set; }

	[Inject]
	private IJSRuntime JS { get; set; }

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// The sequence numbers passed to the builder are fixed per source position so Blazor's
		// diff can match frames across renders; they must stay literal constants when this method
		// is edited.
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "style", "display:flex; flex-direction:column; gap:10px; align-items:end; ");

		builder.OpenComponent<Divider>(2);
		builder.AddAttribute(3, "Style", "font-size:16px; font-weight:500");
		builder.AddAttribute(4, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(5, "Информация о самозанятости")));
		builder.CloseComponent();

		builder.OpenComponent<Table<PersonActivityResponse>>(7);
		// The Where is deferred, so entries with IsCancled set are filtered each time the table
		// enumerates the source rather than once when the attribute is set.
		builder.AddAttribute(8, "DataSource", selfEmploymentCommitent.Activities.Where(w => !w.IsCancled));
		builder.AddAttribute(9, "Responsive", true);
		builder.AddAttribute(10, "Size", TableSize.Small);
		builder.AddAttribute(11, "HidePagination", true);
		// AntDesign invokes this for each row with context as the row item; the date cell below
		// reads context directly rather than the column's Property value.
		builder.AddAttribute(12, "ChildContent", (RenderFragment<PersonActivityResponse>)(context => columns =>
		{
			columns.OpenComponent<PropertyColumn<PersonActivityResponse, string>>(13);
			columns.AddAttribute(14, "Property", (Expression<Func<PersonActivityResponse, string>>)(c => c.Activity));
			columns.AddAttribute(15, "Title", "Вид деятельности");
			columns.CloseComponent();

			columns.OpenComponent<PropertyColumn<PersonActivityResponse, DateTime?>>(17);
			columns.AddAttribute(18, "Property", (Expression<Func<PersonActivityResponse, DateTime?>>)(c => c.RegestrationDate));
			columns.AddAttribute(19, "Title", "Дата регистрации");
			columns.AddAttribute(20, "ChildContent", (RenderFragment)(cell =>
			{
				// A null RegestrationDate leaves the cell empty; otherwise the day.month.year date
				// and the 24-hour time are written on two lines inside one span.
				if (context.RegestrationDate.HasValue)
				{
					cell.OpenElement(21, "span");
					cell.AddContent(22, context.RegestrationDate.Value.ToString("dd.MM.yyyy"));
					cell.AddMarkupContent(23, " <br> ");
					cell.AddContent(24, context.RegestrationDate.Value.ToString("HH:mm:ss"));
					cell.CloseElement();
				}
			}));
			columns.CloseComponent();
		}));
		builder.CloseComponent();

		// A null or empty SelfEmploymentDoc hides the link entirely.
		if (!string.IsNullOrEmpty(selfEmploymentCommitent.SelfEmploymentDoc))
		{
			builder.OpenElement(25, "a");
			builder.AddAttribute(26, "style", "padding:6px;");
			builder.AddAttribute(27, "class", "btn-add");
			// The identifier becomes the sourceId query value of a relative link, so the
			// certificate is fetched by plain browser navigation rather than through the injected
			// service.
			builder.AddAttribute(28, "href", "api/employment/GetCertificate?sourceId=" + selfEmploymentCommitent.SelfEmploymentDoc);
			builder.AddMarkupContent(29, "\r\n            Скачать документ о самозанятости\r\n        ");
			builder.CloseElement();
		}

		builder.CloseElement();
	}

	private async Task DownloadPdf()
	{
		if (!string.IsNullOrEmpty(selfEmploymentCommitent.SelfEmploymentDoc))
		{
			try
			{
                BaseResponse<string>? download = await selfEmploymentService.DownloadCertificate(selfEmploymentCommitent.SelfEmploymentDoc);

				if (download.IsSuccess)
				{
					await JS.InvokeVoidAsync("downloadBase64File", "application/pdf",
						download.Data,
						selfEmploymentCommitent.FullName + ".pdf");
				}
			}
			catch (Exception ex)
			{
				notice.Error(ex, "Ошибка загрузки");
			}
		}

    }
}
