/*
 * Client wrapper for the admin Telegram endpoints: it uploads browser-selected images as one
 * multipart request, and it sends, broadcasts or lists posts through the shared ApiService. The
 * upload reads the raw HTTP response itself. The other calls get a body string from
 * ApiService.GetData and unwrap BaseResponse.Data, falling back to false or an empty list when the
 * body deserializes to null.
 */
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components.Forms;
using System.Text.Json;
using ZenreZo.Library.Models.ApiModels.AlvilorAdmin;
using Newtonsoft.Json;
using ZenreZo.Library.Models.ApiModels.BaseModel;

namespace ZenreZo.Client.Services.AlvilorAdmin
{
    public class TelegramService
    {
        private ApiService _apiService;

        public TelegramService(ApiService apiService)
        {
            _apiService = apiService;
        }


        /// <summary>
        /// All files are packed into one form before a single POST, so an empty list still sends an
        /// empty form. Both catch blocks log and then throw a new exception. Because the outer
        /// block replaces the inner block's image-specific message with the generic one, callers
        /// only ever see the generic text.
        /// </summary>
        public async Task<BaseResponse<List<string>>> UploadFiles(List<IBrowserFile> Files)
        {
            try
            {
                using var formData = new MultipartFormDataContent();
                for (var i = 0; i < Files.Count; i++)
                {
                    try
                    {
                        var browserFile = Files[i];
                        // A file larger than 3 MB (the limit the dialogs check) makes this throw,
                        // so one oversized image fails the whole upload before any request is sent.
                        var file = new StreamContent(browserFile.OpenReadStream(maxAllowedSize: 3 * 1024 * 1024));
                        // The part name contains literal quote characters, and each part keeps the
                        // browser's file name as its filename.
                        formData.Add(file, "\"files\"", browserFile.Name);
                    }
                    catch (Exception ex)
                    {
                        SentryLogger.Error(ex);
                        throw new Exception("Ошибка при загрузке изображения");
                    }
                }
                var result = await _apiService.PostImage("/api/AlvilorAdmin/UploadImages", formData);
                var content = await result.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<BaseResponse<List<string>>>(content) ?? new BaseResponse<List<string>>();
            }
            catch (Exception ex)
            {
                SentryLogger.Error(ex);
                throw new Exception("Произошла неизвестная ошибка");
            }

        }

        public async Task<bool> SendMessage(TelegramPostRequest request)
        {
            // asMainAdmin is true only when the request carries a non-empty TaxiParkId, while
            // SendMessageToAll always passes true.
            var content = await _apiService.GetData("/api/AlvilorAdmin/SendPost", HttpMethod.Post, request, asMainAdmin: request.TaxiParkId != Guid.Empty);

            return JsonConvert.DeserializeObject<BaseResponse<bool>>(content)?.Data ?? false;
        }

        public async Task<bool> SendMessageToAll(TelegramPostRequest request)
        {
            var content = await _apiService.GetData("/api/AlvilorAdmin/SendPostToAll", HttpMethod.Post, request, asMainAdmin: true);

            return JsonConvert.DeserializeObject<BaseResponse<bool>>(content)?.Data ?? false;
        }

        public async Task<List<TelegramPostsDTO>> GetMessages()
        {
            var content = await _apiService.GetData("/api/AlvilorAdmin/GetMessages", HttpMethod.Get, null);

            return JsonConvert.DeserializeObject<BaseResponse<List<TelegramPostsDTO>>>(content)?.Data ?? new List<TelegramPostsDTO>();
        }
    }

}
