/*
 * Holds the UI culture for one scope, backed by a language cookie. InitCulture reads the cookie;
 * when it is missing or cannot be read, it picks a culture through LanguageHelper and writes that
 * back. ChangeCulture updates both the held culture and the cookie. GetCulture returns null until
 * one of these has run.
 */
using Furion;
using Furion.DataValidation;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Logging.Extensions;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Web.Services
{
    public class CultureInfoServices:IScoped
    {
        private CookieStorageService cookieStorageService;
        public CultureInfoServices(CookieStorageService cookieStorageService)
        {
            this.cookieStorageService = cookieStorageService;
        }
        private CultureInfo CurrentCulture { get; set; }
        void SetCulture(string culture)
        {
            CurrentCulture = culture == null ? null : new CultureInfo(culture);
        }
        public CultureInfo GetCulture()
        {
            return CurrentCulture;
        }
        public bool IsInit { get; set; }
        public async Task InitCulture()
        {
            var langCode = string.Empty; 
            try
            {
                langCode = await cookieStorageService.GetAsync("LangCookieKey");
            }
            catch (Exception)
            {
            }
            // A cookie read that throws leaves the empty string in place, so a read failure is
            // treated the same as a missing cookie.
            if (langCode.IsNullOrEmpty())
            {
                var all = LanguageHelper.GetCultures();
                // Prefers the culture that matches the UI culture, and otherwise takes the first
                // culture LanguageHelper lists.
                var model = LanguageHelper.GetMatchUICulture(all) ?? all.FirstOrDefault();
                langCode = model.Name;
                try
                { 
                    await cookieStorageService.SetAsync("LangCookieKey", langCode);
                }
                catch (Exception)
                {
                } 
            }
            SetCulture(langCode);
            // IsInit is set even when the cookie write failed, because that failure is ignored
            // above.
            IsInit = true;
        }

        public Task ChangeCulture(string langCode)
        {
            SetCulture(langCode);
            return cookieStorageService.SetAsync("LangCookieKey", langCode);
        }
    }
}
