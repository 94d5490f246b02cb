// Stand-in for Masa.Blazor's popup service: snackbars and confirm dialogs, shown by the MApp component of the layout.
using Masa.Blazor.Popup;
using Microsoft.Extensions.DependencyInjection;

namespace Masa.Blazor
{
    public interface IPopupService
    {
        Task EnqueueSnackbarAsync(string content, AlertTypes type = AlertTypes.None, bool closeable = true, int timeout = 4000);

        Task<bool> ConfirmAsync(Action<ConfirmOptions> configure);
    }

    public sealed class Snackbar
    {
        public required string Content { get; init; }

        public AlertTypes Type { get; init; }

        public bool Closeable { get; init; }
    }

    public sealed class PopupService : IPopupService
    {
        private readonly List<Snackbar> _snackbars = [];

        public event Action? Changed;

        public IReadOnlyList<Snackbar> Snackbars
        {
            get { lock (_snackbars) { return _snackbars.ToList(); } }
        }

        /// <summary>The confirm dialog waiting for an answer, if any.</summary>
        public (ConfirmOptions Options, TaskCompletionSource<bool> Answer)? Confirm { get; private set; }

        public Task EnqueueSnackbarAsync(string content, AlertTypes type = AlertTypes.None, bool closeable = true, int timeout = 4000)
        {
            var snackbar = new Snackbar { Content = content, Type = type, Closeable = closeable };
            lock (_snackbars) { _snackbars.Add(snackbar); }
            Changed?.Invoke();
            if (timeout > 0)
            {
                _ = Task.Delay(timeout).ContinueWith(_ => Close(snackbar));
            }
            return Task.CompletedTask;
        }

        public void Close(Snackbar snackbar)
        {
            lock (_snackbars) { _snackbars.Remove(snackbar); }
            Changed?.Invoke();
        }

        public Task<bool> ConfirmAsync(Action<ConfirmOptions> configure)
        {
            var options = new ConfirmOptions();
            configure(options);
            var answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Confirm?.Answer.TrySetResult(false);
            Confirm = (options, answer);
            Changed?.Invoke();
            return answer.Task;
        }

        public void Answer(bool ok)
        {
            var confirm = Confirm;
            Confirm = null;
            confirm?.Answer.TrySetResult(ok);
            Changed?.Invoke();
        }
    }
}

namespace Masa.Blazor.Popup
{
    public sealed class ConfirmOptions
    {
        public string? Title { get; set; }

        public string? Content { get; set; }

        public string? ContentStyle { get; set; }

        public string? OkText { get; set; }

        public string? CancelText { get; set; }

        public AlertTypes Type { get; set; }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    using Masa.Blazor;

    public static class MasaBlazorServiceCollectionExtensions
    {
        public static IServiceCollection AddMasaBlazor(this IServiceCollection services, Action<MasaBlazorOptions>? configure = null, ServiceLifetime lifetime = ServiceLifetime.Scoped)
        {
            var options = new MasaBlazorOptions();
            configure?.Invoke(options);
            services.AddSingleton(options);
            services.Add(new ServiceDescriptor(typeof(PopupService), typeof(PopupService), lifetime));
            services.Add(new ServiceDescriptor(typeof(IPopupService), sp => sp.GetRequiredService<PopupService>(), lifetime));
            return services;
        }
    }
}
