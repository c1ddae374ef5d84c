/*
 * A Blazor form, built by hand with RenderTreeBuilder, collects a PINFL, phone and
 * region/district/village and sends a self-employment create request. Each PINFL edit goes through
 * OnPinflChange. At exactly 14 characters it looks the person up through talnorenApi, which fills
 * the name, the self-employment flag and the region, then chains RegionChanged and DistictChanged
 * to load the matching lists. The region and district selects bind through properties whose
 * setters clear the lower levels and reload their lists. sendRequest validates the form, checks
 * status with GetEmpCommitent, calls Create and passes the returned link to a CopyComponent.
 * LookEmployemts and OpenCloseModal show a status dialog and report back to the cascading
 * SelfEmploymentPage.
 */
using System.Linq.Expressions;
using AntDesign;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ZenreZo.Client.Resources.Words;
using ZenreZo.Client.Services.TalnorenApi;
using ZenreZo.Client.Services.SelfEmploymentApi;
using ZenreZo.Client.Utils;
using ZenreZo.Library.Models.ApiModels.BaseModel;
using ZenreZo.Library.Models.ApiModels.Drivers.SelfDriverModels;
using ZenreZo.Library.Models.ApiModels.Fleets;
using ZenreZo.Library.Models.ApiModels.SelfEmployment;
using ZenreZo.Library.Models.ApiModels.SelfEmployment.Addresses;
using ZenreZo.Library.ServiceModels.CreateSelfEmployment;
using ZenreZo.Library.ServiceModels.SelfEmploymentCommitent;

namespace ZenreZo.Client.Pages.SelfEmployment.Components
{
    /// <summary>
    /// State lives in the flags below and in the fields of EmploymentCreateRequest, which the
    /// inputs, the lookup and the config prefill all write to directly.
    /// </summary>
    public class SelfEmploymentRequest : ComponentBase
    {
        /// <summary>
        /// Captured at render sequence 103, and only while a link block is rendered; sendRequest
        /// calls Change on it after making that block appear.
        /// </summary>
        CopyComponent copyComponent;
        /// <summary>
        /// Set when the bank lookup fails or returns no name. It hides the person line and the send
        /// button and shows pinfErrorText instead.
        /// </summary>
        bool wrongPinfl;
        /// <summary>
        /// Comes from the lookup's selfEmployment value, with null read as false. It shows the red
        /// warning and the view button, and hides the send button.
        /// </summary>
        bool pinflSelfEmployed;
        bool isCreateCommitent;
        /// <summary>
        /// Drives the spinners on both buttons and picks Spin over the checked data inside the
        /// modal. sendRequest and OpenCloseModal reset it to false in their finally blocks.
        /// </summary>
        bool loading = false;
        bool selfEmpModal = false;
        /// <summary>
        /// True while a lookup or status fetch runs. It shows the spinner beside the PINFL input
        /// and hides the send button.
        /// </summary>
        bool checkingPinfl = false;
        /// <summary>
        /// Every use is null-checked; without it, sendRequest stops after validation and
        /// LookEmployemts only fetches.
        /// </summary>
        [CascadingParameter]
        public SelfEmploymentPage selfEmploymentPage { get; set; }
        [Parameter]
        public SelfEmploymentCreate EmploymentCreateRequest { get; set; } = new();
        /// <summary>
        /// RegionCode, DistrictCode and VillageCode prefill the address in OnInitializedAsync, and
        /// IsCreateCommitentAccess is passed to Create.
        /// </summary>
        [Parameter]
        public SelfEmploymentSettings config { get; set; } = new();
        [Parameter]
        public EventCallback CheckEmployment { get; set; }
        [Parameter]
        public bool IsLinkSent { get; set; }
        /// <summary>
        /// Shown by the copy block only when empLink is empty.
        /// </summary>
        [Parameter]
        public string Link { get; set; } = "";
        /// <summary>
        /// OnPinflChange clears it when a new PINFL is typed. UpdateDriverState and ReRenderDriver
        /// prefer it over apiId, while Create prefers apiId.
        /// </summary>
        [Parameter]
        public string ApiID { get; set; } = "";

        [Inject]
        TalnorenApiService talnorenApi { get; set; }

        [Inject]
        SelfEmploymentApiService selfEmploymentService { get; set; }
        [Inject]
        NoticeHelper Notice { get; set; }
        /// <summary>
        /// The three lists feed the selects. They are replaced, never mutated, and fall back to an
        /// empty list when a response carries no data.
        /// </summary>
        List<SelfEmploymentRegions> regionList = new List<SelfEmploymentRegions>();
        List<SelfEmploymentDistricts> districtList = new List<SelfEmploymentDistricts>();
        List<SelfEmploymentVillages> villageList = new List<SelfEmploymentVillages>();
        /// <summary>
        /// Holds the last successful status result from LookEmployemts and is handed to
        /// SelfEmploymentCheckedData in the modal.
        /// </summary>
        CheckEmploymentAndCommintentRes selfEmploymentCommitent = new();
        /// <summary>
        /// The link returned by Create. It takes precedence over Link and is cleared by
        /// UpdateRequest.
        /// </summary>
        string empLink = "";
        /// <summary>
        /// Set by UpdateRequest, cleared together with ApiID when the PINFL changes, and replaced
        /// by the page's getApiId in sendRequest.
        /// </summary>
        string apiId = "";
        string pinfErrorText = "";
        /// <summary>
        /// The name from the bank lookup. It is also used in the modal title.
        /// </summary>
        string personName = "";

        private const string InputStyle = "width:100%; box-shadow: 0px 0px 10px 0px #0000001A; border-radius: 10px; border: 1.5px solid #4A526F14; height: 42px;";

        /// <summary>
        /// Sequence numbers are fixed per source position so the diff can match frames across
        /// renders. Each conditional branch has its own numbers, and nested fragments restart at 0
        /// because they build separate frames.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-6");
            builder.AddAttribute(2, "style", "width:auto;");
            builder.OpenComponent<Divider>(3);
            builder.AddAttribute(4, "Text", "Регистрация самозанятости");
            builder.CloseComponent();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "style", "display:flex; gap:16px; flex-direction:row;");
            builder.OpenElement(7, "div");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "transfer-title");
            builder.OpenElement(10, "span");
            builder.AddContent(11, Strings.PINFL ?? "");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "style", "display:flex; flex-direction:row; gap:10px; justify-content:center; align-items:center");
            builder.OpenComponent<Input<string>>(14);
            // MaxLength limits typing only; UpdateRequest can still pass a longer value, which
            // OnPinflChange ignores.
            builder.AddAttribute(15, "MaxLength", 14);
            builder.AddAttribute(16, "Style", InputStyle);
            // The PINFL has no ValueExpression binding. Every debounced keystroke goes to
            // OnPinflChange, which decides whether to store the value and whether to run the
            // lookup.
            builder.AddAttribute(17, "ValueChanged", EventCallback.Factory.Create<string>(this, OnPinflChange));
            builder.AddAttribute(18, "Value", EmploymentCreateRequest.pinfl);
            builder.AddAttribute(19, "Type", "number");
            builder.AddAttribute(20, "BindOnInput", true);
            builder.AddAttribute(21, "DebounceMilliseconds", 10);
            builder.CloseComponent();
            builder.OpenComponent<Spin>(22);
            builder.AddAttribute(23, "Spinning", checkingPinfl);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(24, "div");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "transfer-title");
            builder.AddContent(27, Strings.Phone);
            builder.CloseElement();
            builder.OpenComponent<Input<string>>(28);
            builder.AddAttribute(29, "Style", InputStyle);
            builder.AddAttribute(30, "Value", EmploymentCreateRequest.phone);
            // The phone is bound straight onto the request, with no lookup or validation until
            // sendRequest.
            builder.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => EmploymentCreateRequest.phone = value));
            builder.AddAttribute(32, "ValueExpression", (Expression<Func<string>>)(() => EmploymentCreateRequest.phone));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(33, "div");
            // The name shows only after a lookup that returned a non-empty name.
            if (!string.IsNullOrEmpty(personName) && !wrongPinfl)
            {
                builder.OpenElement(34, "span");
                builder.AddAttribute(35, "class", "transfer-title");
                builder.AddAttribute(36, "style", "font-size:13px");
                builder.AddContent(37, personName);
                builder.CloseElement();
                // A person who is already self-employed gets the warning and a button that opens
                // the status dialog instead of the send button.
                if (pinflSelfEmployed)
                {
                    builder.OpenElement(38, "div");
                    builder.AddAttribute(39, "style", "display:flex; flex-direction:row; gap:10px; justify-content:end; align-items:center;");
                    builder.AddMarkupContent(40, "<div class=\"transfer-title\" style=\"color:red\"><span>Самозанятые другого типа</span></div>");
                    builder.OpenComponent<Button>(41);
                    builder.AddAttribute(42, "Loading", loading);
                    builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LookEmployemts));
                    builder.AddAttribute(44, "Class", "btn-add");
                    builder.AddAttribute(45, "Style", "font-size:14px");
                    builder.AddAttribute(46, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Посмотреть")));
                    builder.CloseComponent();
                    builder.CloseElement();
                }
            }
            if (wrongPinfl)
            {
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "transfer-title");
                builder.AddAttribute(49, "style", "color:red");
                builder.OpenElement(50, "span");
                builder.AddContent(51, pinfErrorText);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "mt-3");
            builder.OpenComponent<Divider>(54);
            builder.AddAttribute(55, "Text", "Место деятельности");
            builder.AddAttribute(56, "Orientation", "left");
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "mt-3");
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "transfer-title");
            builder.AddContent(61, Strings.Region);
            builder.CloseElement();
            builder.OpenComponent<Select<int, SelfEmploymentRegions>>(62);
            builder.AddAttribute(63, "DataSource", regionList);
            builder.AddAttribute(64, "ValueName", "id");
            builder.AddAttribute(65, "LabelName", "nameRu");
            // Reads and writes go through the regionId property, so a pick runs the
            // reset-and-reload in its setter.
            builder.AddAttribute(66, "Value", regionId);
            builder.AddAttribute(67, "ValueChanged", EventCallback.Factory.Create<int>(this, value => regionId = value));
            builder.AddAttribute(68, "ValueExpression", (Expression<Func<int>>)(() => regionId));
            builder.AddAttribute(69, "SuffixIcon", (RenderFragment)(icon => icon.AddMarkupContent(0, "<img src=\"Imgs/select-icon.svg\">")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "mt-3");
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "transfer-title");
            builder.AddContent(74, Strings.District);
            builder.CloseElement();
            builder.OpenComponent<Select<int, SelfEmploymentDistricts>>(75);
            builder.AddAttribute(76, "DataSource", districtList);
            // The district select stays disabled until a region is chosen (non-zero). The village
            // select below follows the same rule for the district.
            builder.AddAttribute(77, "Disabled", EmploymentCreateRequest.regionId == 0);
            builder.AddAttribute(78, "ValueName", "id");
            builder.AddAttribute(79, "LabelName", "nameRu");
            // Bound through the districtId property: a new district clears the village and reloads
            // villageList.
            builder.AddAttribute(80, "Value", districtId);
            builder.AddAttribute(81, "ValueChanged", EventCallback.Factory.Create<int>(this, value => districtId = value));
            builder.AddAttribute(82, "ValueExpression", (Expression<Func<int>>)(() => districtId));
            builder.AddAttribute(83, "SuffixIcon", (RenderFragment)(icon => icon.AddMarkupContent(0, "<img src=\"Imgs/select-icon.svg\">")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "class", "mt-3");
            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "transfer-title");
            builder.AddContent(88, Strings.Village);
            builder.CloseElement();
            builder.OpenComponent<Select<int, SelfEmploymentVillages>>(89);
            builder.AddAttribute(90, "DataSource", villageList);
            builder.AddAttribute(91, "Disabled", EmploymentCreateRequest.districtId == 0);
            builder.AddAttribute(92, "ValueName", "id");
            builder.AddAttribute(93, "LabelName", "nameRu");
            // The village is bound directly on the request; picking one triggers no further
            // loading.
            builder.AddAttribute(94, "Value", EmploymentCreateRequest.villageId);
            builder.AddAttribute(95, "ValueChanged", EventCallback.Factory.Create<int>(this, value => EmploymentCreateRequest.villageId = value));
            builder.AddAttribute(96, "ValueExpression", (Expression<Func<int>>)(() => EmploymentCreateRequest.villageId));
            builder.AddAttribute(97, "SuffixIcon", (RenderFragment)(icon => icon.AddMarkupContent(0, "<img src=\"Imgs/select-icon.svg\">")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(98, "div");
            builder.AddAttribute(99, "class", "d-flex justify-content-between");
            builder.AddAttribute(100, "style", "gap:6px; align-items:center; padding-top:16px;");
            // The copy block appears once either link is non-empty. Otherwise the empty div is the
            // first child, which under justify-content-between keeps the send button at the right
            // end.
            if (!string.IsNullOrEmpty(empLink) || !string.IsNullOrEmpty(Link))
            {
                builder.OpenComponent<CopyComponent>(101);
                builder.AddAttribute(102, "Link", !string.IsNullOrEmpty(empLink) ? empLink : Link);
                builder.AddComponentReferenceCapture(103, value => copyComponent = (CopyComponent)value);
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(104, "<div></div>");
            }
            // All four conditions must hold for the send button to show. For example, a
            // 13-character PINFL, a failed lookup, a self-employed person or a lookup in progress
            // each hide it.
            if (!wrongPinfl && !pinflSelfEmployed && EmploymentCreateRequest.pinfl.Length == 14 && !checkingPinfl)
            {
                builder.OpenComponent<Button>(105);
                builder.AddAttribute(106, "Loading", loading);
                builder.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, sendRequest));
                builder.AddAttribute(108, "Class", "btn-add");
                builder.AddAttribute(109, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Отправить запрос")));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();

            // Both cancel and OK go to OpenCloseModal(false), which also asks the page to
            // re-render the driver.
            builder.OpenComponent<Modal>(110);
            builder.AddAttribute(111, "Visible", selfEmpModal);
            builder.AddAttribute(112, "Closable", true);
            builder.AddAttribute(113, "OnCancel", EventCallback.Factory.Create<MouseEventArgs>(this, e => OpenCloseModal(false)));
            builder.AddAttribute(114, "OnOk", EventCallback.Factory.Create<MouseEventArgs>(this, e => OpenCloseModal(false)));
            builder.AddAttribute(115, "Title", personName + " (" + EmploymentCreateRequest.pinfl + ")");
            builder.AddAttribute(116, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(0, "div");
                content.AddAttribute(1, "style", "width:100%; display:flex; flex-direction:column; align-items:center; justify-content:center;");
                // LookEmployemts fills selfEmploymentCommitent before opening the modal, so the
                // checked data shows whenever no request is loading.
                if (!loading)
                {
                    content.OpenComponent<SelfEmploymentCheckedData>(2);
                    content.AddAttribute(3, "selfEmploymentCommitent", selfEmploymentCommitent);
                    content.CloseComponent();
                }
                else
                {
                    content.OpenComponent<Spin>(4);
                    content.AddAttribute(5, "Spinning", loading);
                    content.CloseComponent();
                }
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Loads the regions, then, if config names a region, prefills it along with its districts
        /// and, if a district is named, its villages. Values are written straight to the request
        /// rather than through the regionId and districtId setters, so their resets and extra loads
        /// do not fire. Any exception ends up as one error notice.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                BaseResponse<List<SelfEmploymentRegions>> regResponse = await selfEmploymentService.GetRegions();
                if (regResponse.IsSuccess)
                {
                    regionList = regResponse.Data ?? new List<SelfEmploymentRegions>();
                }
                else
                    Notice.Error(new Exception(regResponse.Message), "");

                // A RegionCode of 0 means no prefill; the district and village selects then stay
                // disabled until the user picks a region.
                if (config.RegionCode != 0)
                {
                    EmploymentCreateRequest.regionId = config.RegionCode;
                    BaseResponse<List<SelfEmploymentDistricts>> distResponse = await selfEmploymentService.GetDistricts(config.RegionCode);
                    if (distResponse.IsSuccess)
                    {
                        districtList = distResponse.Data ?? new List<SelfEmploymentDistricts>();
                        // The district from config is applied only when the district list loaded,
                        // and a DistrictCode of 0 leaves the district empty.
                        EmploymentCreateRequest.districtId = config.DistrictCode;
                    }
                    if (config.DistrictCode != 0)
                    {
                        BaseResponse<List<SelfEmploymentVillages>> villageResponse = await selfEmploymentService.GetVillages(config.DistrictCode);
                        // The village list takes the response data whenever it is present,
                        // otherwise an empty list.
                        villageList = villageResponse.Data ?? new List<SelfEmploymentVillages>();
                        EmploymentCreateRequest.villageId = config.VillageCode;
                    }
                }
            }
            catch (Exception ex)
            {
                Notice.Error(ex, "");
            }
        }
        /// <summary>
        /// Fills the form from a picked driver, then runs the same lookup as typing does. Because
        /// pinfl already equals the value passed on, OnPinflChange skips its reset branch, so the
        /// name and apiId set here survive. As async void it cannot be awaited by the caller, so
        /// exceptions are caught and logged here.
        /// </summary>
        public async void UpdateRequest(DriverInfo selfEmploymentData, string apiId)
        {
            try
            {
                EmploymentCreateRequest.name = selfEmploymentData.FullName ?? "";
                EmploymentCreateRequest.pinfl = selfEmploymentData.Pinfl ?? "";
                EmploymentCreateRequest.phone = selfEmploymentData.Phone ?? "";
                this.apiId = apiId ?? "";
                // Clears any link from a previous create so the copy block falls back to the Link
                // parameter.
                empLink = "";
                await OnPinflChange(EmploymentCreateRequest.pinfl);
            }
            catch (Exception ex)
            {
                Services.SentryLogger.Error(ex, "");
            }
        }
        /// <summary>
        /// Clears the district and village on the request directly, not through the districtId
        /// setter, so no village load is started, then fetches the districts for the current
        /// regionId.
        /// </summary>
        public async Task RegionChanged()
        {
            try
            {
                EmploymentCreateRequest.districtId = 0;
                EmploymentCreateRequest.villageId = 0;
                BaseResponse<List<SelfEmploymentDistricts>> response = await selfEmploymentService.GetDistricts(EmploymentCreateRequest.regionId);
                if (response.IsSuccess)
                    districtList = response.Data ?? new List<SelfEmploymentDistricts>();
                else
                    Notice.Error(new Exception(response.Message), "");
            }
            catch (Exception ex)
            {
                Notice.Error(ex, "");
            }
            // The Select's handler has already finished and rendered before the districts arrive,
            // so this explicit, unawaited re-render on the renderer's dispatcher is what shows
            // them.
            this.InvokeAsync(base.StateHasChanged);
        }
        /// <summary>
        /// Clears the village and loads the villages for the current districtId. It is called from
        /// the districtId setter and, awaited, from the lookup in OnPinflChange.
        /// </summary>
        public async Task DistictChanged()
        {
            try
            {
                EmploymentCreateRequest.villageId = 0;

                BaseResponse<List<SelfEmploymentVillages>> response = await selfEmploymentService.GetVillages(EmploymentCreateRequest.districtId);
                if (response.IsSuccess)
                    villageList = response.Data ?? new List<SelfEmploymentVillages>();
                else
                    Notice.Error(new Exception(response.Message), "");
            }
            catch (Exception ex)
            {
                Notice.Error(ex, "");
            }
            // Same as in RegionChanged, for the districtId setter.
            this.InvokeAsync(base.StateHasChanged);
        }

        /// <summary>
        /// Stores a typed PINFL and, at 14 characters, runs the bank lookup that fills the name,
        /// flags and address. Whatever happens, finally clears the spinner and re-renders, and
        /// exceptions are logged rather than shown.
        /// </summary>
        public async Task OnPinflChange(string value)
        {
            try
            {
                // For example, typing a 14th digit stores the value and runs the lookup.
                // UpdateRequest's call passes the value already stored, so this branch is skipped.
                if (value.Length <= 14 && value != EmploymentCreateRequest.pinfl)
                {
                    // The driver and the name filled for the previous PINFL (a picked driver's) are
                    // not this person's.
                    EmploymentCreateRequest.name = "";
                    apiId = ApiID = "";
                    EmploymentCreateRequest.pinfl = value;
                }

                // The bank lookup runs only when the value has exactly 14 characters. A shorter
                // value clears the name, flags and error text, which hides the person line and the
                // send button. A value longer than 14 is ignored above and the previous pinfl is
                // kept.
                if (EmploymentCreateRequest.pinfl.Length == 14)
                {
                    checkingPinfl = true;
                    // While this call is pending, checkingPinfl keeps the send button hidden and
                    // the spinner visible.
                    var response = await talnorenApi.GetBankData(EmploymentCreateRequest.pinfl);
                    var personData = response.Data;
                    if (response.IsSuccess && personData != null)
                    {

                        // A successful response with an empty name still counts as a wrong PINFL
                        // and shows the not-found text.
                        wrongPinfl = string.IsNullOrEmpty(personData.name);
                        pinfErrorText = wrongPinfl ? "Человек с этим пинфлом не найден" : "";
                        pinflSelfEmployed = personData.selfEmployment ?? false;
                        personName = personData?.name ?? "";
                        // A missing ns10Code keeps the region already on the request. The
                        // assignment bypasses the regionId setter, so the awaited RegionChanged
                        // below is the only district load.
                        EmploymentCreateRequest.regionId = personData?.ns10Code ?? EmploymentCreateRequest.regionId;
                        await RegionChanged();
                        // Districts are matched by nsCode against ns11Code. When nothing matches,
                        // districtId stays at the 0 that RegionChanged just set, and the operator
                        // must pick it by hand. The matched district's villages are loaded here, as
                        // the districtId setter does for a district picked by hand.
                        var matchedDistrictId = districtList.FirstOrDefault(f => f.nsCode == personData?.ns11Code)?.id ?? 0;
                        EmploymentCreateRequest.districtId = matchedDistrictId != 0 ? matchedDistrictId : EmploymentCreateRequest.districtId;
                        await DistictChanged();
                    }
                    else
                    {
                        // A failed lookup verifies nobody: the previous person's name and flags
                        // go, and the error text shows in place of the send button.
                        wrongPinfl = true;
                        pinflSelfEmployed = false;
                        personName = "";
                        // The same message shows inline under the inputs and as a notice.
                        pinfErrorText = response.Message;
                        Notice.Show(response.Message, "");
                    }
                }
                else
                {
                    wrongPinfl = false;
                    pinflSelfEmployed = false;
                    personName = "";
                    pinfErrorText = "";
                }
            }
            catch (Exception ex)
            {
                Services.SentryLogger.Error(ex, "");
            }
            finally
            {
                // This runs on every path, including an early exception, so the spinner cannot
                // stay on.
                checkingPinfl = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Fetches the status for the current apiId and PINFL and, when the page is present and the
        /// call succeeded with data, updates the page's driver state and opens the dialog. A failed
        /// status call ends with no dialog and no notice.
        /// </summary>
        private async Task LookEmployemts()
        {
            try
            {
                checkingPinfl = true;
                StateHasChanged();
                var response = await selfEmploymentService.GetEmpCommitent(apiId, EmploymentCreateRequest.pinfl);
                if (selfEmploymentPage != null)
                {
                    // The page's status request gets the PINFL even when the status call failed.
                    selfEmploymentPage.empCommitentReq.pinfl = EmploymentCreateRequest.pinfl;
                    if (response.IsSuccess && response.Data != null)
                    {
                        // The ApiID parameter is preferred here, with apiId as the fallback.
                        selfEmploymentPage.UpdateDriverState(EmploymentCreateRequest.pinfl, !string.IsNullOrEmpty(ApiID) ? ApiID : apiId, response.Data.isSelEmpolyed, response.Data.isCommintentCompany);
                        selfEmploymentCommitent = response.Data;
                        OpenCloseModal(true);
                    }
                }
            }
            catch (Exception ex)
            {
                Notice.Show(ex.Message, "");
            }
            finally
            {
                checkingPinfl = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// Setting loading before the try means the finally resets it even when a validation check
        /// returns early.
        /// </summary>
        private async Task sendRequest()
        {
            loading = true;
            try
            {
                // Only region and district are required; the village may stay 0.
                if (EmploymentCreateRequest.regionId == 0 || EmploymentCreateRequest.districtId == 0)
                {
                    Notice.Show("Укажите адрес", "", NotificationType.Warning);
                    return;
                }
                if (string.IsNullOrEmpty(EmploymentCreateRequest.phone))
                {
                    Notice.Show("Укажите номер телефон", "", NotificationType.Warning);
                    return;
                }
                if (string.IsNullOrEmpty(EmploymentCreateRequest.pinfl))
                {
                    Notice.Show("Укажите пинфл", "", NotificationType.Warning);
                    return;
                }
                if (EmploymentCreateRequest.pinfl.Length != 14)
                {
                    Notice.Show("Неправильно введен ПИНФЛ", "", NotificationType.Warning);
                    return;
                }
                if (selfEmploymentPage != null)
                {
                    selfEmploymentPage.empCommitentReq.pinfl = EmploymentCreateRequest.pinfl;
                    // apiId is emptied, so the check below always takes the page's getApiId value
                    // and replaces any id stored by UpdateRequest.
                    apiId = "";
                    if (string.IsNullOrEmpty(apiId))
                        apiId = selfEmploymentPage.getApiId();
                    var empResponse = await selfEmploymentService.GetEmpCommitent(apiId, EmploymentCreateRequest.pinfl);
                    // Create runs only when the status check succeeded and reports not
                    // self-employed. A failed check shows its error; a self-employed pinfl gets the
                    // "already self-employed" notice.
                    if (!empResponse.IsSuccess || empResponse.Data == null)
                        Notice.Error(new Exception(empResponse.Message), "");
                    else if (!empResponse.Data.isSelEmpolyed)
                    {
                        // Create uses the page's id, falling back to the ApiID parameter when that
                        // is empty.
                        var createResp = await selfEmploymentService.Create(!string.IsNullOrEmpty(apiId) ? apiId : ApiID, config.IsCreateCommitentAccess, EmploymentCreateRequest);
                        if (createResp.IsSuccess)
                        {
                            // The link is the create response data as text, or empty when there is
                            // none.
                            empLink = createResp?.Data?.ToString() ?? "";
                            // The first render makes the CopyComponent appear now that empLink is
                            // set, which captures copyComponent. The wait and second render come
                            // before Change is called on it.
                            this.StateHasChanged();
                            await Task.Delay(180);
                            this.StateHasChanged();
                            copyComponent.Change(empLink);
                            Notice.Success("Успешно", "");
                        }
                        else
                            Notice.Error(new Exception(createResp.Message), "");
                    }
                    else
                        Notice.Success("Этот пинфл имеет самозанятость", "");
                }
            }
            catch (Exception ex)
            {
                Notice.Error(ex, "");
            }
            finally
            {
                // InvokeAsync keeps the final re-render on the renderer's dispatcher after the
                // awaited calls.
                loading = false;
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Shows or hides the dialog, re-rendering before and after a 300 ms wait. Closing also
        /// asks the page to re-render this driver, preferring ApiID over apiId. As async void, its
        /// caller's finally runs once the wait starts.
        /// </summary>
        private async void OpenCloseModal(bool state)
        {
            selfEmpModal = state;
            this.StateHasChanged();
            await Task.Delay(300);
            this.StateHasChanged();
            try
            {
                if (!state && selfEmploymentPage != null)
                {
                    selfEmploymentPage.ReRenderDriver(!string.IsNullOrEmpty(ApiID) ? ApiID : apiId, EmploymentCreateRequest.pinfl);
                }

            }
            catch (Exception ex)
            {
                Services.SentryLogger.Error(ex, "");
            }
            finally
            {
                // Clears loading so the buttons and the modal content stop showing spinners after
                // the dialog changes.
                loading = false;
                StateHasChanged();
            }
        }
        /// <summary>
        /// The region Select binds through this property, so picking a region writes it to the
        /// request, resets district and village to 0 and reloads the district list. The returned
        /// task is not awaited. The new list shows up when RegionChanged re-renders through
        /// InvokeAsync. The Select hands back the value it was given on each render: the value the
        /// request holds already changes nothing.
        /// </summary>
        private int regionId { get => EmploymentCreateRequest.regionId; set { if (value == EmploymentCreateRequest.regionId) return; EmploymentCreateRequest.regionId = value; RegionChanged(); } }
        /// <summary>
        /// Same pattern as regionId: the value already stored is ignored, and a new district clears
        /// the village and starts an unawaited village load.
        /// </summary>
        private int districtId { get => EmploymentCreateRequest.districtId; set { if (value == EmploymentCreateRequest.districtId) return; EmploymentCreateRequest.districtId = value; DistictChanged(); } }
    }
}
