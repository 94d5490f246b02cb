/*
 * Reads and writes browser cookies for the current scope by calling JavaScript functions, named in
 * JsInteropConstants, through IJSRuntime. A read passes its errors to the caller, while a write
 * ignores any failure.
 */
using Furion;
using Furion.DataValidation;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Logging.Extensions;
using Infrastructure.Shared.Helpers;
using Masa.Blazor;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

namespace ObdaNo.Web.Services
{
    public class CookieStorageService:IScoped
    {
        private IJSRuntime jsRuntime;

        public CookieStorageService(IJSRuntime jsRuntime)
        {
            this.jsRuntime = jsRuntime;
        }

        public async Task<string> GetAsync(string key)
        {
            return await jsRuntime.InvokeAsync<string>(JsInteropConstants.GetCookie, key);
        } 
        /// <summary>
        /// The value is sent as its ToString text, and a null value is sent as null.
        /// </summary>
        public async Task SetAsync<T>(string key, T value)
        {
            try
            {
                await jsRuntime.InvokeVoidAsync(JsInteropConstants.SetCookie, key, value?.ToString());
            }
            catch
            {
            }
        }
    }
}
