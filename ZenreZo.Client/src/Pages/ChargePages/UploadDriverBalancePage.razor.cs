/*
 * Lets a signed-in user import a payout file of driver amounts, check it against the drivers the
 * server lists, send the payouts, and browse past payout sessions. LoadData fetches the balance
 * and the list of uploaded periods. It then fetches either the drivers due for payment or one
 * session's history, and a load counter drops answers that arrive after a newer load has started.
 * Importing a file fills excelDatas, writes each file amount onto the loaded row with the same
 * ApiId, and fetches rows for file ids the list lacks. getUploadDatas slices these two sources by
 * FilterMode for display, for the filter counts and for the export, and SendData joins them by id
 * and posts the positive amounts before switching to History.
 */
using AntDesign;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using System.ComponentModel;
using ZenreZo.Client.Pages.BasePage;
using ZenreZo.Client.Services.AppApi.DriverApi;
using ZenreZo.Client.Utils;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Helpers;
using ZenreZo.Library.Models.ApiModels.Excels;
using ZenreZo.Library.Models.ApiModels.Salaries;
using ZenreZo.Library.Models.ApiModels.SelectModels;

namespace ZenreZo.Client.Pages.ChargePages
{
    [Authorize]
    [Route("/uploadBalance")]
    public partial class UploadDriverBalancePage : BaseRazorComponent
    {
        [Inject]
        private DownloadFile downloadFile { get; set; } = null!;
        [Inject]
        private SalaryApiService salaryApi { get; set; } = null!;
        [Inject]
        private IJSRuntime js { get; set; } = null!;
        [Inject]
        private MessageService _message { get; set; } = null!;
        [Inject]
        private ModalService _modalService { get; set; } = null!;

        /// <summary>
        /// Starts in the import view; the selectedView setter is the only place shown that changes
        /// it.
        /// </summary>
        private ViewType viewType = ViewType.ImportExcel;

        /// <summary>
        /// Balance text set by LoadData; empty when the server returns no data.
        /// </summary>
        private string salaryBalance { get; set; } = null!;
        private DateTime lastUploadDate { get; set; } = DateTime.MinValue;
        /// <summary>
        /// Filter options: each id is the FilterMode byte as text, and after an import each label
        /// also carries its row count.
        /// </summary>
        private List<IdNameModel> filters = new List<IdNameModel>();
        /// <summary>
        /// Uploaded periods from DateKey: Id is the session value passed to Histories, and Name is
        /// compared with a file's period to reject a repeat upload.
        /// </summary>
        private List<IdNameModel> dateInfos = new List<IdNameModel>();
        private List<IdNameModel> viewTypes = new List<IdNameModel>();
        private List<IdNameModel> statusList = new List<IdNameModel>();

        /// <summary>
        /// Empty means no history session is chosen yet, and LoadData then picks the first period.
        /// </summary>
        private string _sessionId = "";

        private string selectedView
        {
            get
            {
                return viewType.ToString();
            }
            set
            {
                // Only the exact name of History selects the history view; every other string,
                // null included, selects ImportExcel, and each set reloads.
                viewType = ViewType.History.ToString() == value ? ViewType.History : ViewType.ImportExcel;
                LoadData();
            }
        }

        private string sessionId
        {
            get
            {
                return _sessionId.ToString();
            }
            set
            {
                // Setting the session reloads, so assigning it inside LoadData starts a second
                // load.
                _sessionId = value;
                LoadData();
            }
        }

        private SalaryStatus salaryStatus = SalaryStatus.All;

        private string selectedStatus
        {
            get
            {
                // The id is the numeric enum value as text, the same form fillSelectorInfos uses
                // for statusList.
                return ((int)salaryStatus).ToString();
            }
            set
            {
                int statusValue;
                // An unparsable value leaves statusValue at 0, and the status becomes whatever
                // SalaryStatus has at 0.
                int.TryParse(value, out statusValue);
                salaryStatus = (SalaryStatus)(byte)statusValue;
                LoadData();
            }
        }


        private SalaryListResult result = new SalaryListResult();
        private FilterMode _filter = FilterMode.All;

        private Guid file_id = Guid.NewGuid();

        private string selectedFilter
        {
            get
            {
                return ((int)_filter).ToString();
            }
            set
            {
                int filterValue;
                int.TryParse(value, out filterValue);
                _filter = (FilterMode)(byte)filterValue;
                // Filtering runs locally over loaded and file rows, so a change only re-renders
                // and calls no LoadData.
                StateHasChanged();
            }
        }
        private List<DriverExcelData> excelDatas = new List<DriverExcelData>();

        protected override void OnInitialized()
        {
            fillSelectorInfos();
            base.OnInitialized();
        }

        protected override async void LoadData()
        {
            // Each call takes a new number from the shared loads counter; a call whose number is
            // no longer the latest once its list request returns drops that answer.
            var load = ++loads;
            var response = await salaryApi.Balance();
            // For example 12345.6 becomes "12,345.60", with the current culture's group and
            // decimal signs; missing Data gives "".
            salaryBalance = response.Data?.Balance.ToString("#,##0.00") ?? "";

            var keyDate = await salaryApi.DateKey();
            dateInfos = keyDate.Data ?? new List<IdNameModel>();


            if (viewType == ViewType.History)
            {
                if (string.IsNullOrEmpty(_sessionId))
                {
                    if (dateInfos.Count() > 0)
                    {
                        // With no session chosen, the first period is picked; the sessionId setter
                        // runs LoadData again, that nested call fetches the history, and this one
                        // only re-renders.
                        sessionId = dateInfos.FirstOrDefault()?.Id ?? "";
                    }
                }
                else
                {
                    var historyResponse = await salaryApi.Histories(new HistoryRequest()
                    {
                        SessionValue = sessionId,
                        Skip = _pageSkip,
                        Status = salaryStatus,
                        Take = _pageSize,
                    });
                    // A late answer to an earlier load (the start's second one, say) does not
                    // replace the last one's, nor the rows of a file imported meanwhile.
                    if (load != loads)
                        return;

                    result = historyResponse.Data ?? new SalaryListResult();

                    _total = result.TotalForFilter;
                }
            }
            else
            {
                // In the import view the list is the drivers due for payment.
                var salaryResponse = await salaryApi.ForSalary();
                if (load != loads)
                    return;
                result = salaryResponse.Data ?? new SalaryListResult();
                _total = result.TotalForFilter;
            }
            StateHasChanged();
        }


        private void SendDataClicked()
        {
            // isSendingForSave blocks a second send while one runs; SendData is started without
            // awaiting and clears the flag itself.
            if (isSendingForSave == false)
            {
                isSendingForSave = true;
                StateHasChanged();

                SendData();
            }
        }
        private bool isSendingForSave = false;
        private async Task SendData()
        {
            try
            {
                await Task.Delay(500);

                // Rows without ApiId cannot be matched to file rows and are left out before the
                // join.
                var items = result.Items?.Where(w => string.IsNullOrEmpty(w.ApiId) == false).ToList() ?? new List<SalaryDriverData>();

                // Inner join on Id, one payout per driver: the first loaded row of an Id and the
                // first file row of that Id, whose amount the table shows. For example, rows
                // "A"=100 and "A"=50 send 100 once. Rows with zero or negative amounts are dropped.
                var sendItems = items.DistinctBy(d => d.ApiId).Join(excelDatas.DistinctBy(ex => ex.Id), d => d.ApiId, ex => ex.Id, (d, ex) => new SalaryDriverData()
                {
                    Amount = (decimal)ex.Amount,
                    ApiId = d.ApiId,
                    CardNumber = d.CardNumber,
                    YandexId = d.YandexId,
                    UserId = d.UserId,
                    Phone = d.Phone
                }).ToList().Where(w => w.Amount > 0).ToList();

                // The period sent is the first file row's Time, which uploadExcelFile required to
                // be non-empty and not yet uploaded.
                var response = await salaryApi.Send(new SalarySendRequest()
                {
                    datas = sendItems,
                    DateInterval = excelDatas.FirstOrDefault()?.Time ?? ""
                });

                if (response.IsSuccess)
                {
                    Notice.Success("Успешно сохранился дата", "");
                    StateHasChanged();

                    // The selectedView setter already reloads; the explicit LoadData after it
                    // starts a newer load, so the loads counter keeps only that one's answer.
                    selectedView = ViewType.History.ToString();
                    LoadData();
                    IsExcelImported = false;
                }
                else
                {
                    Notice.Show(response.Message, "", NotificationType.Error);
                }
            }
            catch (Exception ex)
            {
                Notice.Error(ex, "");
            }

            // Reached after success, a refused send or a caught exception, so a new send is
            // allowed in every case.
            isSendingForSave = false;
        }

        bool IsExcelImported = false;

        /// <summary>
        /// Values are the ids used in filters and selectedFilter and the cases getUploadDatas
        /// selects by; descriptions are the option labels.
        /// </summary>
        enum FilterMode : byte
        {
            [Description("Все")]
            All = 0,
            [Description("Без Ид")]
            IdEmpty = 1,
            [Description("Дубликат")]
            Duplicate = 2,
            [Description("Дубликат на файл")]
            DuplicateExcel = 3,
            [Description("Ид не найден")]
            IdNotSystem = 4,
            [Description("Ид без изменений")]
            IdNotSetFromExcel = 5,
        }

        /// <summary>
        /// Its names, not its numbers, are the ids in viewTypes and selectedView.
        /// </summary>
        enum ViewType : byte
        {
            [Description("Загрузить файл")]
            ImportExcel = 0,
            [Description("История")]
            History = 1
        }

        private async Task uploadExcelFile(InputFileChangeEventArgs e)
        {
            try
            {
                // A file that cannot be read yields an empty array from ReadFileBytes, which is
                // still sent for parsing.
                byte[] fileData = await ReadFileBytes(e.File);


                var response = await salaryApi.ExcelData(fileData);
                excelDatas = response.Data;

                string? timeKey = excelDatas.FirstOrDefault()?.Time;

                // The first row's Time names the payout period; without one, or with a period
                // already in dateInfos by Name, the import stops before any amount is written.
                if (string.IsNullOrEmpty(timeKey))
                {
                    Notice.Show("Период выплаты не указан", "", NotificationType.Error);
                    return;
                }

                if (dateInfos.Any(a => a.Name == timeKey))
                {
                    Notice.Show("Период выплаты уже быль загружен", "", NotificationType.Error);
                    return;
                }
                var items = result?.Items ?? new List<SalaryDriverData>();

                foreach (var item in items)
                {
                    // Each loaded row takes the amount of the first file row with its ApiId, or 0
                    // when the file lacks that id, so amounts from an earlier import are
                    // overwritten.
                    item.Amount = (decimal)(excelDatas.FirstOrDefault(f => f.Id == item.ApiId)?.Amount ?? 0);
                }

                var systemApiIds = items.Select(s => s.ApiId).ToList();
                // File ids absent from the loaded list are looked up on the server.
                var notSystemIds = excelDatas.Where(w => systemApiIds.Contains(w.Id) == false).Select(s => s.Id).ToList();


                if (notSystemIds.Count() > 0)
                {
                    var notSystemDatas = await salaryApi.NotFoundData(notSystemIds);
                    foreach (var _notFoundItem in notSystemDatas.Data?.Items ?? new List<SalaryDriverData>())
                    {
                        // A returned row whose ApiId is already loaded only gets its amount; a new
                        // one is appended and counted in Total, and ids the server does not return
                        // show under IdNotSystem.
                        var _notFoundItemInExist = items.FirstOrDefault(a => a.ApiId == _notFoundItem.ApiId);
                        if (_notFoundItemInExist != null)
                        {
                            _notFoundItemInExist.Amount = (decimal)(excelDatas.FirstOrDefault(f => f.Id == _notFoundItemInExist.ApiId)?.Amount ?? 0);
                        }
                        else
                        {
                            _notFoundItem.Amount = (decimal)(excelDatas.FirstOrDefault(f => f.Id == _notFoundItem.ApiId)?.Amount ?? 0);
                            if (result.Items != null)
                            {
                                result.Total += 1;
                                result.Items.Add(_notFoundItem);
                            }
                        }

                    }
                }

                IsExcelImported = true;

                // Counts are recomputed over the merged list, so a label reads description, four
                // spaces, count, for example "Все    12".
                var filterOptions = Enum.GetValues(typeof(FilterMode)).Cast<FilterMode>().ToList();

                filters = new List<IdNameModel>();

                foreach (var filterOption in filterOptions)
                {
                    var filterCount = getFilterCount(filterOption);

                    filters.Add(new IdNameModel(((byte)filterOption).ToString(), filterOption.ToDescription() + "    " + filterCount.ToString()));
                }

                // Ids are the one-digit strings "0" to "5", so sorting them as text keeps enum
                // order.
                filters = filters.OrderBy(o => o.Id).ToList();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                Notice.Error(ex, "");
            }
        }

        public async Task<byte[]> ReadFileBytes(IBrowserFile selectedFile)
        {
            try
            {
                // OpenReadStream throws past 512000 bytes; that and any other read error land in
                // the catch.
                using (var stream = selectedFile.OpenReadStream(512000))
                using (var ms = new MemoryStream())
                {
                    await stream.CopyToAsync(ms);
                    return ms.ToArray();
                }
            }
            catch (Exception ex)
            {
                Notice.Error(new Exception("Произошла ошибка при анализе файла."), "");
                Console.WriteLine("Error converting file to Base64: " + ex.Message);
                // Callers get an empty array after the error notice instead of an exception.
                return Array.Empty<byte>();
            }
        }
        private string colorForStatus(SalaryStatus status)
        {
            // Cancel and Error show red, Success green, and every other status black.
            if (status == SalaryStatus.Cancel || status == SalaryStatus.Error)
            {
                return "red";
            }
            if (status == SalaryStatus.Success)
            {
                return "#26D29F";
            }
            return "black";
        }

        private void fillSelectorInfos()
        {

            viewTypes = new List<IdNameModel>()
            {
                new IdNameModel(ViewType.ImportExcel.ToString(), ViewType.ImportExcel.ToDescription()),
                new IdNameModel(ViewType.History.ToString(), ViewType.History.ToDescription())
            };


            // Ids are the numeric value as text, matching selectedStatus; All gets the fixed label
            // "Все" instead of its description.
            var statusOptions = Enum.GetValues(typeof(SalaryStatus)).Cast<SalaryStatus>().ToList();


            statusList = new List<IdNameModel>();


            foreach (var statusOption in statusOptions)
            {
                if (statusOption == SalaryStatus.All)
                {
                    statusList.Add(new IdNameModel(((int)statusOption).ToString(), "Все"));
                }
                else
                {
                    statusList.Add(new IdNameModel(((int)statusOption).ToString(), statusOption.ToDescription()));
                }
            }

            var filterOptions = Enum.GetValues(typeof(FilterMode)).Cast<FilterMode>().ToList();

            filters = new List<IdNameModel>();
            // Before any import the filter labels carry no counts.
            foreach (var filterOption in filterOptions)
            {
                filters.Add(new IdNameModel(((byte)filterOption).ToString(), filterOption.ToDescription()));
            }
        }

        /// <summary>
        /// The row is reset locally to Wait with its invoice and note cleared, so the history table
        /// shows the change without a reload; a refused update restores it. The markup offers this
        /// only for Error and Cancel rows.
        /// </summary>
        private async void resend(SalaryDriverData data)
        {
            var (status, invoiceId, note) = (data.Status, data.InvoiceId, data.Note);
            data.Status = SalaryStatus.Wait;
            data.InvoiceId = "";
            data.Note = "";

            var response = await salaryApi.UpdateSalary(data);
            // A refused update puts the row back as it was and shows the server's message.
            if (!response.IsSuccess)
            {
                (data.Status, data.InvoiceId, data.Note) = (status, invoiceId, note);
                Notice.Show(response.Message, "", NotificationType.Error);
            }

            StateHasChanged();
        }


        /// <summary>
        /// Rows for the current filter, recomputed on each read.
        /// </summary>
        private List<SalaryDriverData> uploadDatas
        {
            get
            {
                return getUploadDatas(_filter);
            }
        }

        /// <summary>
        /// Counts run the same query as the rows, so a label's number matches what that filter
        /// shows.
        /// </summary>
        private int getFilterCount(FilterMode filter)
        {
            return getUploadDatas(filter).Count();
        }

        private List<SalaryDriverData> getUploadDatas(FilterMode filter)
        {
            var datas = result?.Items ?? new List<SalaryDriverData>();

            if (filter == FilterMode.All)
            {
                // All returns the list object itself, not a copy, including rows appended by an
                // import.
                return datas;
            }


            if (filter == FilterMode.IdEmpty)
            {
                return datas.Where(w => string.IsNullOrEmpty(w.ApiId)).ToList();
            }

            if (filter == FilterMode.Duplicate)
            {
                // Найти дублирующиеся ApiId
                var doubleIds = datas.Where(w => string.IsNullOrEmpty(w.ApiId) == false)
                                              .GroupBy(g => g.ApiId)
                                              .Where(w => w.Count() > 1)
                                              .Select(s => s.Key).ToList();

                return datas.Where(w => doubleIds.Contains(w.ApiId))
                    .OrderBy(o => o.ApiId)
                    .ToList();
            }

            if (filter == FilterMode.DuplicateExcel)
            {
                // Найти дублирующиеся Id в файле
                var excelIds = excelDatas
                                              .GroupBy(g => g.Id)
                                              .Where(w => w.Count() > 1)
                                              .Select(s => s.Key).ToList();

                return excelDatas.Where(w => excelIds.Contains(w.Id))
                     .Select(s => new SalaryDriverData()
                     {
                         ApiId = s.Id,
                         Name = s.Name,
                         Amount = (decimal)s.Amount,
                     })
                    .ToList();
            }

            if (filter == FilterMode.IdNotSetFromExcel)
            {
                // Loaded rows whose ApiId, with null read as empty, appears nowhere in the file;
                // the import set their amount to 0.
                var excelIds = excelDatas.Select(s => s.Id).ToList();

                return datas.Where(w => excelIds.Contains(w.ApiId ?? "") == false).ToList();
            }

            if (filter == FilterMode.IdNotSystem)
            {
                // File rows whose Id matches no loaded ApiId; rows appended by the import count as
                // loaded, so only ids the server did not return remain.
                var systemApiIds = datas.Select(s => s.ApiId).ToList();


                return excelDatas.Where(w => systemApiIds.Contains(w.Id) == false).Select(s => new SalaryDriverData()
                {
                    ApiId = s.Id,
                    Name = s.Name,
                    Amount = (decimal)s.Amount,
                }).ToList();
            }

            // Any other value yields an empty list.
            return new List<SalaryDriverData>();
        }

        private async void ExportExcel()
        {
            var salaryDatas = new List<SalaryDriverData>();

            // Only the import view sends its filtered rows; the history view sends an empty list
            // along with the session id.
            if (viewType == ViewType.ImportExcel)
            {
                salaryDatas = uploadDatas;
            }

            (var bytes, var fileName) = await salaryApi.Download(new DownloadRequest()
            {
                Items = salaryDatas,
                SessionId = sessionId
            });


            // Fallback name from local time in the form salary_yyyyMMdd_HHmmss.xlsx, used only
            // when the server gives no name.
            var _fileName = "salary_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xlsx";
            if (string.IsNullOrEmpty(fileName) == false)
            {
                _fileName = fileName;
            }

            // The MIME type is the standard one for .xlsx workbooks.
            await downloadFile.Start("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", bytes, _fileName);
        }
    }
}
