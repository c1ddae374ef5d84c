/*
 * Builds the status choices for a driver status dialog and sends the chosen change for one driver.
 * On initialization, every YandexDriverStatus value becomes a select item with a description label
 * and an icon path. ChangeState copies the selected profile's id, status and comment into a
 * request and sends it through the injected service. On success it raises OnClose with the
 * profile, and otherwise it shows a notice.
 */
using AntDesign;
using Microsoft.AspNetCore.Components;
using ZenreZo.Client.Services.AppApi.DriverApi;
using ZenreZo.Client.Utils;
using ZenreZo.Library.Enums;
using ZenreZo.Library.Helpers;
using ZenreZo.Library.Models.ApiModels.Drivers;
using InActiveDriverModel = ZenreZo.Library.Models.ApiModels.Drivers.InActiveDriverModel;

namespace ZenreZo.Client.Pages.Drivers.Components
{
    public partial class DriverStatusChanger
    {
        [Inject]
        private InactiveDriverService inactiveDriverService { get; set; } 
        [Parameter] 
        public bool Visiblity { get; set; }
        [Parameter]
        public EventCallback<InActiveDriverModel.InactiveDriver> OnClose { get; set; }
        [Parameter]
        public InActiveDriverModel.InactiveDriver? selectedProfile { get; set; }
        /// <summary>
        /// This starts empty and is filled once, on initialization, with one entry per enum value.
        /// </summary>
        List<SelectItem<YandexDriverStatus>> Statuses = new List<SelectItem<YandexDriverStatus>>();
        protected override async void OnInitialized()
        {
            // The items follow the order of Enum.GetValues, which is the numeric order of the enum
            // values.
            Statuses = Enum.GetValues(typeof(YandexDriverStatus))
              .Cast<YandexDriverStatus>()
              .Select(d => new SelectItem<YandexDriverStatus> { Value = d, Label = d.ToDescription(), Icon = GetSvgIcon(d) })
              .ToList();
        }

        InActiveDriverModel.ChangeDriverStateRequest request = new InActiveDriverModel.ChangeDriverStateRequest();
        InActiveDriverModel.InactiveDriverList inactiveDriver = new InActiveDriverModel.InactiveDriverList();
        public class SelectItem<T>
        {
            public T Value { get; set; }
            public string Label { get; set; }
            public string Icon{ get; set; }
        }
        public async Task ChangeState()
        {
            try
            {
                // With no selected profile, the request is sent with an empty id, status WARNINGS
                // and an empty comment.
                request.Id = selectedProfile?.DriverApiId ?? "";
                request.Status = selectedProfile?.Status ?? YandexDriverStatus.WARNINGS;
                request.Comment = selectedProfile?.Comment ?? "";
                var result = await inactiveDriverService.ChangeDriverState(request);
                // The dialog closes only on success. Any other result leaves it open and shows
                // the server's message.
                if(result.IsSuccess)
                    Close();
                else
                    noticeHelper.Show(result.Message);

            }
            catch (Exception ex)
            {
                // Thrown errors are shown as an error notification, and the dialog stays open.
                noticeHelper.Error(ex, "",NotificationType.Error);
            }
        }
        [Inject]
        private NoticeHelper noticeHelper { get; set; }
        private void Close()
        {
            // The parent gets back the same profile object it supplied, and the returned task is
            // not awaited.
            OnClose.InvokeAsync(selectedProfile);
        }
        private string GetSvgIcon(YandexDriverStatus status)
        {
            switch (status)
            {
                case YandexDriverStatus.WARNINGS:
                    return "Imgs/warning.svg";
                case YandexDriverStatus.OPEN:
                    return "Imgs/success.svg";
                case YandexDriverStatus.REJECTED:
                    return "Imgs/notanswered.svg";
                // Statuses without a mapped case get an empty icon path.
                default:
                    return "";
            }
        }
    }


}
