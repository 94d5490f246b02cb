/*
 * Drives a management page that copies data from an old system's SqlServer or Access database into
 * the current system. On start it restores the last request from ManagerMigrationService, and
 * Dispose hands the edited request back as a draft, so unfinished input survives leaving the page.
 * The page collects connection details or an uploaded Access file into one MigrateOldDataDto and
 * validates them. It then asks for confirmation and passes the request to the migration service,
 * whose callback shows an exit page and restarts the application. The _disposed flag stops late
 * async continuations from showing popups or keeping uploaded files after the page is gone.
 */
using System.Linq.Expressions;

using ObdaNo.Application.Contracts.Dtos.Others;
using ObdaNo.Web.Components.Manage.Layout;
using ObdaNo.Web.Components.Manage.Models;
using ObdaNo.Web.Components.Manage.Services;
using ObdaNo.Web.Components.Manage.Shared;

using Masa.Blazor;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace ObdaNo.Web.Components.Manage.Pages;

/// <summary>
/// 旧数据导入页面
/// </summary>
[Layout(typeof(ManageLayout))]
[Route("/manage/migrate-old-data")]
public class MigrateOldData : ManageComponentBase, IDisposable
{
    /// <summary>
    /// Added as a bare attribute to each element the page builds, and also written literally inside
    /// every raw markup string below. The two must stay identical or the scoped styles stop
    /// matching.
    /// </summary>
    private const string CssScope = "b-k3ucug6wnj";

    /// <summary>
    /// Order here is the order of the selector buttons. Entries are compared case-insensitively
    /// against DbType, and the literal "SqlServer" picks that button's icon and caption.
    /// </summary>
    private static readonly List<string> DatabaseTypes =
    [
        "SqlServer",
        "Access"
    ];

    /// <summary>
    /// Replaced in OnInitialized by the service's last request. Every form field binds straight
    /// into this object.
    /// </summary>
    private MigrateOldDataDto _request = new();
    /// <summary>
    /// Display name only, shown on the file drop area. When null, the prompt text is shown instead.
    /// </summary>
    private string _accessFileName;
    private bool _showPassword;
    /// <summary>
    /// Set in Dispose and checked after awaits, so an upload or result that finishes after the page
    /// is gone does not touch the UI and does not keep the new file.
    /// </summary>
    private bool _disposed;

    /// <summary>
    /// 旧数据迁移服务
    /// </summary>
    [Inject]
    public required ManagerMigrationService MigrationService { get; set; }

    /// <summary>
    /// 应用会话控制服务
    /// </summary>
    [Inject]
    public required ManagerSessionService SessionService { get; set; }

    /// <summary>
    /// 弹窗服务
    /// </summary>
    [Inject]
    public required IPopupService PopupService { get; set; }

    /// <summary>
    /// JS 运行时
    /// </summary>
    [Inject]
    public required IJSRuntime JS { get; set; }

    /// <summary>
    /// Text shown under the spinner in the busy overlay. It is set just before IsLoading is turned
    /// on.
    /// </summary>
    private string BusyText { get; set; } = string.Empty;

    /// <summary>
    /// A null or empty DbType gives false, so the page treats an unset type as the server form. For
    /// example, "access" gives true, and null gives false.
    /// </summary>
    private bool IsAccessDatabase => _request.DbType?.Equals("Access", StringComparison.OrdinalIgnoreCase) == true;

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void OnInitialized()
    {
        // Restores the request kept by the service, including a draft saved by Dispose. Fields
        // therefore reappear as the user left them.
        _request = MigrationService.GetLastRequest();
        // Only the file-name part of the stored path is kept, so "uploads/old.mdb" is shown as
        // "old.mdb". After a restore, this is the saved file's name, not necessarily the name the
        // user picked.
        _accessFileName = string.IsNullOrEmpty(_request.AccessDbFile) ? null : Path.GetFileName(_request.AccessDbFile);
    }

    private async Task SelectDatabaseTypeAsync(string databaseType)
    {
        // Picking the type that is already selected is a no-op. Otherwise the type-change handler
        // would clear the uploaded Access file and the typed password.
        if (string.Equals(_request.DbType, databaseType, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        _request.DbType = databaseType;
        await OnDatabaseTypeChangedAsync();
    }

    private Task OnDatabaseTypeChangedAsync()
    {
        // Switching to Access turns off Windows authentication and fills the password with a fixed
        // preset value. This keeps the password check in ValidateRequest from failing unless the
        // user clears the value.
        if (IsAccessDatabase)
        {
            _request.UseWindowAuth = false;
            _request.DbPwd = "<access-db-password>";
        }
        else
        {
            // Leaving Access drops the uploaded file through the service, clears its path and
            // display name, and empties the password so the server form starts blank.
            MigrationService.DiscardAccessFile(_request.AccessDbFile);
            _request.AccessDbFile = string.Empty;
            _accessFileName = null;
            _request.DbPwd = string.Empty;
        }

        return Task.CompletedTask;
    }

    private async Task OnAccessFileSelectedAsync(InputFileChangeEventArgs args)
    {
        // IsLoading and BusyText are set before the first await, so the render Blazor makes when
        // the handler first yields already shows the overlay.
        IsLoading = true;
        BusyText = L.Text["正在上传数据库文件..."];
        try
        {
            // The old path is captured before the upload. It is discarded only after the new file
            // has been saved and accepted, so a failed upload leaves the previous file in place.
            var oldAccessFile = _request.AccessDbFile;
            var accessFile = await MigrationService.SaveAccessFileAsync(args.File);
            // If the page was disposed while the upload ran, the freshly saved file is discarded
            // and nothing is assigned to the request or shown.
            if (_disposed)
            {
                MigrationService.DiscardAccessFile(accessFile);
                return;
            }

            _request.AccessDbFile = accessFile;
            _accessFileName = args.File.Name;
            MigrationService.DiscardAccessFile(oldAccessFile);
        }
        catch (Exception ex)
        {
            // Any upload error, such as a save failure in the service, surfaces as a failure
            // snackbar carrying the exception message.
            await ShowOperationResultAsync(ManagerOperationResult.Failure(ex.Message));
        }
        finally
        {
            IsLoading = false;
        }
    }

    private async Task StartMigrationAsync()
    {
        // Validation runs before the confirmation dialog, so an incomplete form never reaches the
        // prompt.
        var validationMessage = ValidateRequest();
        if (!string.IsNullOrEmpty(validationMessage))
        {
            await ShowOperationResultAsync(ManagerOperationResult.Failure(validationMessage));
            return;
        }

        // The \r\n break is kept visible by the pre-line ContentStyle set below. Cancelling the
        // dialog returns without any change.
        var confirmation = L.Text["是否确定要导入旧系统数据库数据?\r\n导入旧系统数据将会覆盖当前系统已存在的数据"];
        if (!await PopupService.ConfirmAsync(options =>
        {
            options.Title = L.Text["提示"];
            options.Content = confirmation;
            options.ContentStyle = "white-space: pre-line";
            options.OkText = L.Text["确定"];
            options.CancelText = L.Text["取消"];
            options.Type = AlertTypes.Warning;
        }))
        {
            return;
        }

        // By this point the handler has already yielded at the confirm dialog, so Blazor's
        // automatic render is past. StateHasChanged is needed here to show the overlay before the
        // long migration await.
        IsLoading = true;
        BusyText = L.Text["正在导入数据，请稍等..."];
        StateHasChanged();
        try
        {
            // The callback, when MigrateAsync invokes it, shows the exit page and then asks the
            // session service to restart the application. Only unsuccessful results are reported
            // here; a successful run is left to that callback flow.
            var result = await MigrationService.MigrateAsync(_request, async result =>
            {
                await ShowRestartPageAsync(result);
                SessionService.RestartApplication();
            });
            if (!result.Succeeded)
            {
                await ShowOperationResultAsync(result);
            }
        }
        catch (Exception ex)
        {
            await ShowOperationResultAsync(ManagerOperationResult.Failure(ex.Message));
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Returns the first failing message, or null when the request is complete, so the order of
    /// checks decides which message the user sees. Server mode needs a server and a database name.
    /// It also needs a user and a password unless Windows authentication is on. Access mode needs
    /// an uploaded file that still exists on disk, plus a password.
    /// </summary>
    private string ValidateRequest()
    {
        if (string.IsNullOrWhiteSpace(_request.DbType))
        {
            return L.Text["请选择旧系统数据库类型"];
        }

        if (!IsAccessDatabase)
        {
            if (string.IsNullOrWhiteSpace(_request.DbServer))
            {
                return L.Text["请输入旧系统数据库服务器地址"];
            }

            if (string.IsNullOrWhiteSpace(_request.DbName))
            {
                return L.Text["请输入旧系统数据库名称"];
            }

            // With Windows authentication on, user name and password are not required. This
            // matches the username and password fields being disabled in that mode.
            if (!_request.UseWindowAuth && string.IsNullOrWhiteSpace(_request.DbUser))
            {
                return L.Text["请输入旧系统数据库用户名"];
            }

            if (!_request.UseWindowAuth && string.IsNullOrWhiteSpace(_request.DbPwd))
            {
                return L.Text["请输入旧系统数据库密码"];
            }

            return null;
        }

        if (string.IsNullOrWhiteSpace(_request.AccessDbFile))
        {
            return L.Text["请选择旧系统Access数据库文件"];
        }

        // Checked on the server's file system, because the path comes from the service's saved
        // upload, not from the browser.
        if (!File.Exists(_request.AccessDbFile))
        {
            return L.Text["Access数据库文件不存在"];
        }

        if (string.IsNullOrWhiteSpace(_request.DbPwd))
        {
            return L.Text["请输入旧系统Access数据库密码"];
        }

        return null;
    }

    /// <summary>
    /// Calls the page script with the result detail, a localized restart message and the language
    /// code. Any failure of the JS call is swallowed, so the restart that follows it in the
    /// migration callback still runs.
    /// </summary>
    private async Task ShowRestartPageAsync(ManagerOperationResult result)
    {
        try
        {
            await JS.InvokeVoidAsync("obdanoManager.showExitPage",
                result.Detail,
                L.Text["应用程序正在重启，请稍候..."],
                L.LanguageCode);
        }
        catch (Exception)
        {
        }
    }

    private void TogglePasswordVisibility()
    {
        _showPassword = !_showPassword;
    }

    /// <summary>
    /// Does nothing after disposal. A blank Detail falls back to a generic success or failure text,
    /// and the snackbar shows for 5000 ms, using the error style when the result failed.
    /// </summary>
    private async Task ShowOperationResultAsync(ManagerOperationResult result)
    {
        if (_disposed)
        {
            return;
        }

        var message = string.IsNullOrWhiteSpace(result.Detail)
            ? (result.Succeeded ? L.Text["操作成功"] : L.Text["操作失败"])
            : result.Detail;
        await PopupService.EnqueueSnackbarAsync(message, result.Succeeded ? AlertTypes.Info : AlertTypes.Error, false, 5000);
    }

    private void BackToDashboard()
    {
        // Navigates within the app to the management home without a full page reload.
        Navigation.NavigateTo("/manage", false, false);
    }

    /// <summary>
    /// 渲染页面
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals that Blazor's diff uses to match frames between
        // renders. Changing or reordering them can make the renderer rebuild or mismatch elements.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
            titleBuilder.AddContent(2, L.Text["导入旧系统数据库数据"])));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "migration-page");
        builder.AddAttribute(6, CssScope);

        // 页面标题
        builder.OpenElement(7, "section");
        builder.AddAttribute(8, "class", "migration-heading");
        builder.AddAttribute(9, CssScope);
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "migration-heading__copy");
        builder.AddAttribute(12, CssScope);
        builder.OpenElement(13, "h1");
        builder.AddAttribute(14, CssScope);
        builder.AddContent(15, L.Text["导入旧系统数据库数据"]);
        builder.CloseElement();
        builder.AddMarkupContent(16, "\n            ");
        builder.OpenElement(17, "p");
        builder.AddAttribute(18, CssScope);
        builder.AddContent(19, L.Text["迁移旧系统中的业务数据和基础资料"]);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(20, "\n        ");
        builder.OpenElement(21, "button");
        builder.AddAttribute(22, "class", "migration-button migration-button--secondary");
        builder.AddAttribute(23, "type", "button");
        // Every action button and input is disabled while IsLoading, so no second upload,
        // migration or navigation starts during one in progress.
        builder.AddAttribute(24, "disabled", IsLoading);
        builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BackToDashboard));
        builder.AddAttribute(26, CssScope);
        builder.AddMarkupContent(27, "<span class=\"mdi mdi-arrow-left\" aria-hidden=\"true\" b-k3ucug6wnj></span>\n            ");
        builder.OpenElement(28, "span");
        builder.AddAttribute(29, CssScope);
        builder.AddContent(30, L.Text["返回"]);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(31, "\n\n    ");

        // 数据源面板
        builder.OpenElement(32, "section");
        builder.AddAttribute(33, "class", "migration-panel");
        builder.AddAttribute(34, CssScope);
        builder.OpenElement(35, "header");
        builder.AddAttribute(36, "class", "migration-panel__header");
        builder.AddAttribute(37, CssScope);
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "migration-panel__title");
        builder.AddAttribute(40, CssScope);
        builder.AddMarkupContent(41, "<span class=\"migration-panel__icon\" b-k3ucug6wnj><span class=\"mdi mdi-database-import-outline\" aria-hidden=\"true\" b-k3ucug6wnj></span></span>\n                ");
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, CssScope);
        builder.OpenElement(44, "h2");
        builder.AddAttribute(45, CssScope);
        builder.AddContent(46, L.Text["数据源配置"]);
        builder.CloseElement();
        builder.AddMarkupContent(47, "\n                    ");
        builder.OpenElement(48, "p");
        builder.AddAttribute(49, CssScope);
        builder.AddContent(50, L.Text["选择旧系统数据库并填写连接信息"]);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(51, "\n            ");
        builder.OpenElement(52, "span");
        builder.AddAttribute(53, "class", "migration-source-chip");
        builder.AddAttribute(54, CssScope);
        builder.OpenElement(55, "span");
        // The chip's icon follows the current mode and its text is the raw DbType, so an unset
        // type shows an empty chip.
        builder.AddAttribute(56, "class", "mdi " + (IsAccessDatabase ? "mdi-file-table-outline" : "mdi-database-outline"));
        builder.AddAttribute(57, "aria-hidden", "true");
        builder.AddAttribute(58, CssScope);
        builder.CloseElement();
        builder.AddMarkupContent(59, "\n                ");
        builder.AddContent(60, _request.DbType);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(61, "\n\n        ");

        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "migration-panel__body");
        builder.AddAttribute(64, CssScope);

        // 数据库类型选择
        builder.OpenElement(65, "div");
        builder.AddAttribute(66, "class", "migration-field migration-field--full");
        builder.AddAttribute(67, CssScope);
        builder.OpenElement(68, "label");
        builder.AddAttribute(69, "class", "migration-field__label");
        builder.AddAttribute(70, CssScope);
        builder.AddContent(71, L.Text["请选择旧系统数据库类型"]);
        builder.CloseElement();
        builder.AddMarkupContent(72, "\n                ");
        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "migration-type-selector");
        builder.AddAttribute(75, "role", "group");
        builder.AddAttribute(76, CssScope);
        // The loop reuses the same sequence numbers (77 to 100) for each button, which Blazor
        // allows inside a loop.
        foreach (var databaseType in DatabaseTypes)
        {
            var isSelected = string.Equals(_request.DbType, databaseType, StringComparison.OrdinalIgnoreCase);
            var isSqlServer = databaseType == "SqlServer";
            builder.OpenElement(77, "button");
            builder.AddAttribute(78, "class", "migration-type-option " + (isSelected ? "is-selected" : null));
            builder.AddAttribute(79, "type", "button");
            builder.AddAttribute(80, "disabled", IsLoading);
            // The foreach variable is fresh on each pass, so each button's lambda selects its own
            // type.
            builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectDatabaseTypeAsync(databaseType)));
            builder.AddAttribute(82, CssScope);
            builder.OpenElement(83, "span");
            builder.AddAttribute(84, "class", "migration-type-option__icon");
            builder.AddAttribute(85, CssScope);
            builder.OpenElement(86, "span");
            builder.AddAttribute(87, "class", "mdi " + (isSqlServer ? "mdi-database" : "mdi-file-table-outline"));
            builder.AddAttribute(88, CssScope);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(89, "\n                            ");
            builder.OpenElement(90, "span");
            builder.AddAttribute(91, "class", "migration-type-option__copy");
            builder.AddAttribute(92, CssScope);
            builder.OpenElement(93, "strong");
            builder.AddAttribute(94, CssScope);
            builder.AddContent(95, databaseType);
            builder.CloseElement();
            builder.AddMarkupContent(96, "\n                                ");
            builder.OpenElement(97, "small");
            builder.AddAttribute(98, CssScope);
            builder.AddContent(99, isSqlServer ? L.Text["服务器数据库"] : L.Text["Access数据库文件"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(100, "\n                            <span class=\"mdi mdi-check-circle migration-type-option__check\" b-k3ucug6wnj></span>");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(101, "\n\n            ");

        // 连接信息表单
        builder.OpenElement(102, "div");
        builder.AddAttribute(103, "class", "migration-form");
        builder.AddAttribute(104, CssScope);
        // The server-only fields, the shared password field and the server-only Windows-auth row
        // are built in three separate blocks, so the grid order is server and database, then user,
        // password and auth switch. In Access mode only the file picker and the password field
        // appear.
        if (!IsAccessDatabase)
        {
            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "migration-field");
            builder.AddAttribute(107, CssScope);
            builder.OpenComponent<MTextField<string>>(108);
            builder.AddComponentParameter(109, "Label", L.Text["服务器"]);
            builder.AddComponentParameter(110, "PrependInnerIcon", "mdi-server-outline");
            builder.AddComponentParameter(111, "Dense", true);
            builder.AddComponentParameter(112, "Outlined", true);
            builder.AddComponentParameter(113, "HideDetails", (StringBoolean)true);
            builder.AddComponentParameter(114, "Disabled", IsLoading);
            builder.AddComponentParameter(115, "Value", _request.DbServer);
            // Each field pairs Value with a ValueChanged callback that writes straight into
            // _request, plus a ValueExpression naming the same member. This keeps the two-way
            // binding on one property.
            builder.AddComponentParameter(116, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _request.DbServer = value));
            builder.AddComponentParameter(117, "ValueExpression", (Expression<Func<string>>)(() => _request.DbServer));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(118, "\n                    ");
            builder.OpenElement(119, "div");
            builder.AddAttribute(120, "class", "migration-field");
            builder.AddAttribute(121, CssScope);
            builder.OpenComponent<MTextField<string>>(122);
            builder.AddComponentParameter(123, "Label", L.Text["数据库"]);
            builder.AddComponentParameter(124, "PrependInnerIcon", "mdi-database-outline");
            builder.AddComponentParameter(125, "Dense", true);
            builder.AddComponentParameter(126, "Outlined", true);
            builder.AddComponentParameter(127, "HideDetails", (StringBoolean)true);
            builder.AddComponentParameter(128, "Disabled", IsLoading);
            builder.AddComponentParameter(129, "Value", _request.DbName);
            builder.AddComponentParameter(130, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _request.DbName = value));
            builder.AddComponentParameter(131, "ValueExpression", (Expression<Func<string>>)(() => _request.DbName));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(132, "div");
            builder.AddAttribute(133, "class", "migration-field migration-field--full");
            builder.AddAttribute(134, CssScope);
            builder.OpenElement(135, "label");
            builder.AddAttribute(136, "class", "migration-field__label");
            builder.AddAttribute(137, CssScope);
            builder.AddContent(138, L.Text["数据库文件"]);
            builder.CloseElement();
            builder.AddMarkupContent(139, "\n                        ");
            builder.OpenElement(140, "label");
            builder.AddAttribute(141, "class", "migration-file-drop " + (IsLoading ? "is-disabled" : null));
            builder.AddAttribute(142, "for", "access-database-file");
            builder.AddAttribute(143, CssScope);
            // Choosing a file raises OnChange, which uploads it through the service. The
            // surrounding label's for attribute ties clicks on the whole drop area to this input's
            // id.
            builder.OpenComponent<InputFile>(144);
            builder.AddComponentParameter(145, "id", "access-database-file");
            builder.AddComponentParameter(146, "class", "migration-file-input");
            builder.AddComponentParameter(147, "accept", ".mdb,.Access");
            builder.AddComponentParameter(148, "disabled", IsLoading);
            builder.AddComponentParameter(149, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnAccessFileSelectedAsync));
            builder.CloseComponent();
            builder.AddMarkupContent(150, "\n                            <span class=\"mdi mdi-file-upload-outline\" aria-hidden=\"true\" b-k3ucug6wnj></span>\n                            ");
            builder.OpenElement(151, "strong");
            builder.AddAttribute(152, CssScope);
            // Shows the chosen or restored file name, or the prompt when no file is held.
            builder.AddContent(153, _accessFileName ?? L.Text["选择数据库文件"]);
            builder.CloseElement();
            builder.AddMarkupContent(154, "\n                            ");
            builder.OpenElement(155, "small");
            builder.AddAttribute(156, CssScope);
            builder.AddContent(157, L.Text["支持 .mdb、.Access 文件"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        if (!IsAccessDatabase)
        {
            builder.OpenElement(158, "div");
            builder.AddAttribute(159, "class", "migration-field");
            builder.AddAttribute(160, CssScope);
            builder.OpenComponent<MTextField<string>>(161);
            builder.AddComponentParameter(162, "Label", L.Text["用户名"]);
            builder.AddComponentParameter(163, "PrependInnerIcon", "mdi-account-outline");
            builder.AddComponentParameter(164, "Dense", true);
            builder.AddComponentParameter(165, "Outlined", true);
            builder.AddComponentParameter(166, "HideDetails", (StringBoolean)true);
            // Disabled under Windows authentication, matching ValidateRequest, which then skips
            // the user check.
            builder.AddComponentParameter(167, "Disabled", IsLoading || _request.UseWindowAuth);
            builder.AddComponentParameter(168, "Value", _request.DbUser);
            builder.AddComponentParameter(169, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _request.DbUser = value));
            builder.AddComponentParameter(170, "ValueExpression", (Expression<Func<string>>)(() => _request.DbUser));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(171, "div");
        // In Access mode the password field spans the full row because no username field sits
        // beside it.
        builder.AddAttribute(172, "class", "migration-field " + (IsAccessDatabase ? "migration-field--full" : string.Empty));
        builder.AddAttribute(173, CssScope);
        builder.OpenComponent<MTextField<string>>(174);
        builder.AddComponentParameter(175, "Label", L.Text["密码"]);
        builder.AddComponentParameter(176, "PrependInnerIcon", "mdi-lock-outline");
        // The eye icon toggles _showPassword, which switches both this icon and the input type
        // between password and plain text.
        builder.AddComponentParameter(177, "AppendIcon", _showPassword ? "mdi-eye-off-outline" : "mdi-eye-outline");
        builder.AddComponentParameter(178, "Type", _showPassword ? "text" : "password");
        builder.AddComponentParameter(179, "OnAppendClick", EventCallback.Factory.Create<MouseEventArgs>(this, TogglePasswordVisibility));
        builder.AddComponentParameter(180, "Dense", true);
        builder.AddComponentParameter(181, "Outlined", true);
        builder.AddComponentParameter(182, "HideDetails", (StringBoolean)true);
        builder.AddComponentParameter(183, "Disabled", IsLoading || _request.UseWindowAuth);
        builder.AddComponentParameter(184, "Value", _request.DbPwd);
        builder.AddComponentParameter(185, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _request.DbPwd = value));
        builder.AddComponentParameter(186, "ValueExpression", (Expression<Func<string>>)(() => _request.DbPwd));
        builder.CloseComponent();
        builder.CloseElement();

        if (!IsAccessDatabase)
        {
            builder.OpenElement(187, "div");
            builder.AddAttribute(188, "class", "migration-auth-row migration-field--full");
            builder.AddAttribute(189, CssScope);
            builder.OpenElement(190, "div");
            builder.AddAttribute(191, CssScope);
            builder.OpenElement(192, "strong");
            builder.AddAttribute(193, CssScope);
            builder.AddContent(194, L.Text["使用Windows身份认证"]);
            builder.CloseElement();
            builder.AddMarkupContent(195, "\n                            ");
            builder.OpenElement(196, "small");
            builder.AddAttribute(197, CssScope);
            builder.AddContent(198, L.Text["使用当前管理员身份连接旧系统数据库"]);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(199, "\n                        ");
            builder.OpenComponent<MSwitch<bool>>(200);
            builder.AddComponentParameter(201, "Color", "primary");
            builder.AddComponentParameter(202, "Inset", true);
            builder.AddComponentParameter(203, "Dense", true);
            builder.AddComponentParameter(204, "HideDetails", (StringBoolean)true);
            builder.AddComponentParameter(205, "Disabled", IsLoading);
            builder.AddComponentParameter(206, "Value", _request.UseWindowAuth);
            // Toggling this only changes the flag. Values already typed in the user and password
            // fields are kept, just disabled.
            builder.AddComponentParameter(207, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _request.UseWindowAuth = value));
            builder.AddComponentParameter(208, "ValueExpression", (Expression<Func<bool>>)(() => _request.UseWindowAuth));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(209, "\n\n            ");

        // 覆盖数据提醒
        builder.OpenElement(210, "div");
        builder.AddAttribute(211, "class", "migration-warning");
        builder.AddAttribute(212, "role", "alert");
        builder.AddAttribute(213, CssScope);
        builder.AddMarkupContent(214, "<span class=\"migration-warning__icon\" b-k3ucug6wnj><span class=\"mdi mdi-alert-outline\" aria-hidden=\"true\" b-k3ucug6wnj></span></span>\n                ");
        builder.OpenElement(215, "div");
        builder.AddAttribute(216, CssScope);
        builder.OpenElement(217, "strong");
        builder.AddAttribute(218, CssScope);
        builder.AddContent(219, L.Text["请注意"]);
        builder.CloseElement();
        builder.AddMarkupContent(220, "\n                    ");
        builder.OpenElement(221, "span");
        builder.AddAttribute(222, CssScope);
        builder.AddContent(223, L.Text["导入旧系统数据将会覆盖当前系统已存在的数据"]);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(224, "\n\n        ");

        // 操作按钮
        builder.OpenElement(225, "footer");
        builder.AddAttribute(226, "class", "migration-panel__footer");
        builder.AddAttribute(227, CssScope);
        builder.OpenElement(228, "button");
        builder.AddAttribute(229, "class", "migration-button migration-button--warning");
        builder.AddAttribute(230, "type", "button");
        builder.AddAttribute(231, "disabled", IsLoading);
        // Starts validation, confirmation and migration in that order through StartMigrationAsync.
        builder.AddAttribute(232, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartMigrationAsync));
        builder.AddAttribute(233, CssScope);
        builder.AddMarkupContent(234, "<span class=\"mdi mdi-database-import-outline\" aria-hidden=\"true\" b-k3ucug6wnj></span>\n                ");
        builder.OpenElement(235, "span");
        builder.AddAttribute(236, CssScope);
        builder.AddContent(237, L.Text["开始导入"]);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // 忙碌遮罩
        if (IsLoading)
        {
            builder.OpenComponent<MOverlay>(238);
            builder.AddComponentParameter(239, "Value", true);
            builder.AddComponentParameter(240, "Color", "white");
            builder.AddComponentParameter(241, "Opacity", (StringNumber)0.78);
            builder.AddComponentParameter(242, "ZIndex", 2000);
            builder.AddAttribute(243, "ChildContent", (RenderFragment)(overlayBuilder =>
            {
                overlayBuilder.OpenElement(244, "div");
                overlayBuilder.AddAttribute(245, "class", "migration-busy__content");
                overlayBuilder.AddAttribute(246, "role", "status");
                overlayBuilder.AddAttribute(247, "aria-live", "polite");
                overlayBuilder.AddAttribute(248, CssScope);
                overlayBuilder.OpenComponent<MProgressCircular>(249);
                overlayBuilder.AddComponentParameter(250, "Size", (StringNumber)24);
                overlayBuilder.AddComponentParameter(251, "Width", (StringNumber)3);
                overlayBuilder.AddComponentParameter(252, "Indeterminate", true);
                overlayBuilder.AddComponentParameter(253, "Color", "primary");
                overlayBuilder.CloseComponent();
                overlayBuilder.AddMarkupContent(254, "\n            ");
                overlayBuilder.OpenElement(255, "span");
                overlayBuilder.AddAttribute(256, CssScope);
                overlayBuilder.AddContent(257, BusyText);
                overlayBuilder.CloseElement();
                overlayBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    public void Dispose()
    {
        // The flag is set first so that pending continuations see the page as gone. The current
        // request is then saved as a draft, which OnInitialized restores through GetLastRequest.
        _disposed = true;
        MigrationService.SaveRequestDraft(_request);
        GC.SuppressFinalize(this);
    }
}
