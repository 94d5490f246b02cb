/*
 * Holds one user's settings: login details, language, the layout and text style of the room-status
 * board, the selected building, four parallel sets of interface colors, font sizes and menu
 * styles, and where updates are fetched from. Almost every setting sits in a nullable backing
 * field whose getter puts a hard-coded default in place of null, or in place of zero for the two
 * double sizes. Every setter writes through the inherited SetProperty. Colors are kept either as
 * HTML color strings built with ColorTranslator.ToHtml or as ARGB integers. The update location is
 * worked out again on each read from the inherited UpdateSource and AppName.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Text.Json.Serialization;
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.JsonConverters;

namespace ObdaNo.Domain.Shared
{
    /// <summary>
    /// Extends the shared Config base, which supplies SetProperty, AppName, UpdateSource and the
    /// _updatePath field that this class reads and overrides.
    /// </summary>
    public class UserConfig : Config
    {
        /// <summary>
        /// Null means the user never chose, and IsSavePassword then reads true, so saving the
        /// password is on until it is explicitly set to false.
        /// </summary>
        private bool? _isSavePassword;
        /// <summary>
        /// While null, ViewRoomGroupByMode reads as the enum's zero value through `?? default`.
        /// </summary>
        private ViewRoomGroupByMode? _viewMode;
        /// <summary>
        /// UserId, UserName and LanguageCode read an unset field as an empty string, so their
        /// getters never return null.
        /// </summary>
        private string userId;
        private string userName;
        /// <summary>
        /// The Password property returns "" when this is null, and its JSON form passes through the
        /// EncryptPasswordConverter named on the property rather than being written as the plain
        /// field value.
        /// </summary>
        private string password;
        /// <summary>
        /// An unset language reads as "", not null, so a test for "no language chosen" has to check
        /// for empty.
        /// </summary>
        private string languageCode;
        /// <summary>
        /// Null makes HomePageImageShowMode read 2.
        /// </summary>
        private int? homePageImageShowMode;
        /// <summary>
        /// Null makes HomePageRowShowMode read 1.
        /// </summary>
        private int? homePageRowShowMode;
        /// <summary>
        /// The home-page text defaults when null are size 12, font "Arial", white color and not
        /// bold.
        /// </summary>
        private int? homePageFontSize;
        private string homePageFontName;
        /// <summary>
        /// Holds an ARGB integer, not an HTML string; the fallback Color.White.ToArgb() is -1 (all
        /// four bytes 0xFF), so a stored -1 reads the same as an unset field.
        /// </summary>
        private int? homePageFontColor;
        private bool? homePageFontBold;
        /// <summary>
        /// Null makes AutoOpenRoomStatus read false.
        /// </summary>
        private bool? autoOpenRoomStatus;
        /// <summary>
        /// A plain double with no null state: zero stands for "unset", and the RoomHeight getter
        /// swaps it for 88.
        /// </summary>
        private double roomHeight;
        /// <summary>
        /// Zero likewise stands for "unset" here, and RoomWidth swaps it for 110.
        /// </summary>
        private double roomWidth;
        private string roomFontName;
        /// <summary>
        /// Null makes RoomFontSize read 12; the room font name falls back to "Arial" the same way.
        /// </summary>
        private int? roomFontSize;
        /// <summary>
        /// Same ARGB encoding and white fallback as homePageFontColor.
        /// </summary>
        private int? roomFontColor;
        private bool? roomFontBold;
        /// <summary>
        /// Every show-flag from here down to showIconHintPanel reads true while null, so each
        /// section of a room tile is shown until the user turns it off.
        /// </summary>
        private bool? showCheckInTypeIcon;
        private bool? showCalcPriceTypeIcon;
        private bool? showCheckOutStatusIcon;
        private bool? showCustomer;
        private bool? showTime;
        private bool? showRemark;
        private bool? showRoomHint;
        private bool? showQuickCheckin;
        private bool? showHintInfo;
        private bool? showIconHintPanel;
        /// <summary>
        /// Null makes BuildingSelected read 0.
        /// </summary>
        private int? buildingSelected;
        /// <summary>
        /// Null makes SystemStyle read 1, the tabbed style in the property's own comment.
        /// </summary>
        private int? systemStyle;
        /// <summary>
        /// AllowNull and MaybeNull only tell nullable analysis that this non-nullable string may
        /// hold or return null; at run time null is the "use the default color" state that the
        /// getter replaces.
        /// </summary>
        [AllowNull, MaybeNull] private string pageTitleBarBackground;
        [AllowNull, MaybeNull] private string pageTitleBarBackground2;
        [AllowNull, MaybeNull] private string pageTitleBarBackground3;
        [AllowNull, MaybeNull] private string pageTitleBarBackground4;
        /// <summary>
        /// Unlike most color groups, the four page backgrounds have different fallbacks:
        /// (225,229,228), (161,165,164), (193,197,196) and (222,184,135).
        /// </summary>
        [AllowNull, MaybeNull] private string pageBackground;
        [AllowNull, MaybeNull] private string pageBackground2;
        [AllowNull, MaybeNull] private string pageBackground3;
        [AllowNull, MaybeNull] private string pageBackground4;
        /// <summary>
        /// All four font-size fields fall back to the same value, 13.
        /// </summary>
        private int? pageFontSize;
        private int? pageFontSize2;
        private int? pageFontSize3;
        private int? pageFontSize4;
        /// <summary>
        /// The title foreground falls back to black in all four sets; as a non-named color from
        /// FromArgb it renders as "#000000".
        /// </summary>
        [AllowNull, MaybeNull] private string pageTitleForeground;
        [AllowNull, MaybeNull] private string pageTitleForeground2;
        [AllowNull, MaybeNull] private string pageTitleForeground3;
        [AllowNull, MaybeNull] private string pageTitleForeground4;
        /// <summary>
        /// The form backgrounds fall back to (241,241,241) in every set, which ToHtml turns into
        /// "#F1F1F1".
        /// </summary>
        [AllowNull, MaybeNull] private string pageFormBackground;
        [AllowNull, MaybeNull] private string pageFormBackground2;
        [AllowNull, MaybeNull] private string pageFormBackground3;
        [AllowNull, MaybeNull] private string pageFormBackground4;
        /// <summary>
        /// The button backgrounds fall back to (201,219,230) in all four sets.
        /// </summary>
        [AllowNull, MaybeNull] private string pageButtonBackground;
        [AllowNull, MaybeNull] private string pageButtonBackground2;
        [AllowNull, MaybeNull] private string pageButtonBackground3;
        [AllowNull, MaybeNull] private string pageButtonBackground4;
        /// <summary>
        /// The data-grid backgrounds fall back to white (255,255,255), which gives "#FFFFFF".
        /// </summary>
        [AllowNull, MaybeNull] private string pageDataGridBackground;
        [AllowNull, MaybeNull] private string pageDataGridBackground2;
        [AllowNull, MaybeNull] private string pageDataGridBackground3;
        [AllowNull, MaybeNull] private string pageDataGridBackground4;
        /// <summary>
        /// The tab-header backgrounds fall back to (0,128,0), which ToHtml gives as "#008000".
        /// </summary>
        [AllowNull, MaybeNull] private string pageTabHeaderBackground;
        [AllowNull, MaybeNull] private string pageTabHeaderBackground2;
        [AllowNull, MaybeNull] private string pageTabHeaderBackground3;
        [AllowNull, MaybeNull] private string pageTabHeaderBackground4;
        /// <summary>
        /// The tab-header foregrounds fall back to (103,58,183) in every set.
        /// </summary>
        [AllowNull, MaybeNull] private string pageTabHeaderForeground;
        [AllowNull, MaybeNull] private string pageTabHeaderForeground2;
        [AllowNull, MaybeNull] private string pageTabHeaderForeground3;
        [AllowNull, MaybeNull] private string pageTabHeaderForeground4;
        /// <summary>
        /// Each menu-style field falls back to its own set number: the unsuffixed one to 1, then 2,
        /// 3 and 4.
        /// </summary>
        private int? leftMenuTabStyle;
        private int? leftMenuTabStyle2;
        private int? leftMenuTabStyle3;
        private int? leftMenuTabStyle4;
        /// <summary>
        /// The menu backgrounds differ per set, and the fallbacks are traced at each getter below.
        /// </summary>
        [AllowNull, MaybeNull] private string leftMenuTabBackground;
        [AllowNull, MaybeNull] private string leftMenuTabBackground2;
        [AllowNull, MaybeNull] private string leftMenuTabBackground3;
        [AllowNull, MaybeNull] private string leftMenuTabBackground4;
        [AllowNull, MaybeNull] private string leftMenuTabForeground;
        [AllowNull, MaybeNull] private string leftMenuTabForeground2;
        [AllowNull, MaybeNull] private string leftMenuTabForeground3;
        [AllowNull, MaybeNull] private string leftMenuTabForeground4;
        /// <summary>
        /// The selection background falls back to the same (214,182,108) in all four sets.
        /// </summary>
        [AllowNull, MaybeNull] private string leftMenuTabSelectionBackground;
        [AllowNull, MaybeNull] private string leftMenuTabSelectionBackground2;
        [AllowNull, MaybeNull] private string leftMenuTabSelectionBackground3;
        [AllowNull, MaybeNull] private string leftMenuTabSelectionBackground4;
        /// <summary>
        /// The main-page top color falls back to (241,241,241) in every set.
        /// </summary>
        [AllowNull, MaybeNull] private string mainPageTopBackground;
        [AllowNull, MaybeNull] private string mainPageTopBackground2;
        [AllowNull, MaybeNull] private string mainPageTopBackground3;
        [AllowNull, MaybeNull] private string mainPageTopBackground4;
        /// <summary>
        /// The main-page bottom color falls back to (242,242,242), one step lighter than the top.
        /// </summary>
        [AllowNull, MaybeNull] private string mainPageBottomBackground;
        [AllowNull, MaybeNull] private string mainPageBottomBackground2;
        [AllowNull, MaybeNull] private string mainPageBottomBackground3;
        [AllowNull, MaybeNull] private string mainPageBottomBackground4;
        /// <summary>
        /// The expander header falls back to (240,240,240), the same gray as the title-bar default.
        /// </summary>
        [AllowNull, MaybeNull] private string roomStatusPageExpanderHeaderBackground;
        [AllowNull, MaybeNull] private string roomStatusPageExpanderHeaderBackground2;
        [AllowNull, MaybeNull] private string roomStatusPageExpanderHeaderBackground3;
        [AllowNull, MaybeNull] private string roomStatusPageExpanderHeaderBackground4;
        /// <summary>
        /// The expander body falls back to white in all four sets.
        /// </summary>
        [AllowNull, MaybeNull] private string roomStatusPageExpanderBodyBackground;
        [AllowNull, MaybeNull] private string roomStatusPageExpanderBodyBackground2;
        [AllowNull, MaybeNull] private string roomStatusPageExpanderBodyBackground3;
        [AllowNull, MaybeNull] private string roomStatusPageExpanderBodyBackground4;

        /// <summary>
        /// Does nothing, so on a new instance every field is null or zero and every property reads
        /// its coded default until it is set.
        /// </summary>
        public UserConfig()
        {
        }

        #region LoginView

        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get => this.userId ?? ""; set => SetProperty(ref userId, value); }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get => this.userName ?? ""; set => SetProperty(ref userName, value); }


        /// <summary>
        /// 用户密码
        /// </summary>
        [JsonConverter(typeof(EncryptPasswordConverter))]
        public string Password { get => this.password ?? ""; set => SetProperty(ref password, value); }

        /// <summary>
        /// 保存密码
        /// </summary>
        public bool IsSavePassword { get => this._isSavePassword ?? true; set => SetProperty(ref _isSavePassword, value); }
        #endregion

        #region System
        /// <summary>
        /// 语言编码
        /// </summary>
        public string LanguageCode { get => this.languageCode ?? ""; set => SetProperty(ref languageCode, value); }
        #endregion

        #region HomeView
        /// <summary>
        /// 房间状态主页房间图标显示模式
        /// </summary>
        public int? HomePageImageShowMode { get => this.homePageImageShowMode ?? 2; set => SetProperty(ref homePageImageShowMode, value); }
        /// <summary>
        /// 房间状态主页房间一行房间图标数量
        /// </summary>
        public int? HomePageRowShowMode { get => this.homePageRowShowMode ?? 1; set => SetProperty(ref homePageRowShowMode, value); }
        /// <summary>
        /// 房间状态主页房间信息字号
        /// </summary>
        public int? HomePageFontSize { get => this.homePageFontSize ?? 12; set => SetProperty(ref homePageFontSize, value); }
        /// <summary>
        /// 房间状态主页房间信息字体
        /// </summary>
        public string HomePageFontName { get => this.homePageFontName ?? "Arial"; set => SetProperty(ref homePageFontName, value); }
        /// <summary>
        /// 房间状态主页房间信息字颜色
        /// </summary>
        public int? HomePageFontColor { get => this.homePageFontColor ?? Color.White.ToArgb(); set => SetProperty(ref homePageFontColor, value); }
        /// <summary>
        /// 房间状态主页房间信息字加粗
        /// </summary>
        public bool? HomePageFontBold { get => this.homePageFontBold ?? false; set => SetProperty(ref homePageFontBold, value); }

        /// <summary>
        /// 自动打开房间状态界面
        /// </summary>
        public bool? AutoOpenRoomStatus { get => this.autoOpenRoomStatus ?? false; set => SetProperty(ref autoOpenRoomStatus, value); }
        #endregion

        #region RoomStatusView
        /// <summary>
        /// 房间状态盘分组方式
        /// </summary>
        public ViewRoomGroupByMode ViewRoomGroupByMode { get => this._viewMode ?? default; set => SetProperty(ref _viewMode, value); }
        /// <summary>
        /// 房间盘房间高度
        /// </summary>
        public double RoomHeight {
            // Returns the stored height unless it is exactly zero, the value a never-set double
            // holds; for example stored 0 reads 88 and stored 120 reads 120. The float literal 0f
            // widens to 0.0, so this is a plain double-zero test, and negative values are returned
            // unchanged.
            get { if (this.roomHeight != 0f) { return this.roomHeight; } return 88; }
            // Because there is no null state, storing 0 is the only way to return the height to
            // its 88 default.
            set => SetProperty(ref roomHeight, value);
        }
        /// <summary>
        /// 房间盘房间宽度
        /// </summary>
        public double RoomWidth {
            // Same zero-means-unset rule as RoomHeight, with 110 as the fallback; a NaN width
            // compares unequal to zero and is returned as it is.
            get { if (this.roomWidth != 0) { return this.roomWidth; } return 110; }
            // Storing 0 here makes the next read give 110 again.
            set => SetProperty(ref roomWidth, value);
        }
        /// <summary>
        /// 房间信息字体
        /// </summary>
        public string RoomFontName { get => this.roomFontName ?? "Arial"; set => SetProperty(ref roomFontName, value); }
        /// <summary>
        /// 房间信息字号
        /// </summary>
        public int? RoomFontSize { get => this.roomFontSize ?? 12; set => SetProperty(ref roomFontSize, value); }
        /// <summary>
        /// 房间信息字颜色
        /// </summary>
        public int? RoomFontColor { get => this.roomFontColor ?? Color.White.ToArgb(); set => SetProperty(ref roomFontColor, value); }
        /// <summary>
        /// 房间信息字加粗
        /// </summary>
        public bool? RoomFontBold { get => this.roomFontBold ?? false; set => SetProperty(ref roomFontBold, value); }

        /// <summary>
        /// 显示入住类型图标
        /// </summary>
        public bool? ShowCheckInTypeIcon { get => this.showCheckInTypeIcon ?? true; set => SetProperty(ref showCheckInTypeIcon, value); }
        /// <summary>
        /// 显示计价方式图标
        /// </summary>
        public bool? ShowCalcPriceTypeIcon { get => this.showCalcPriceTypeIcon ?? true; set => SetProperty(ref showCalcPriceTypeIcon, value); }
        /// <summary>
        /// 显示状态图标
        /// </summary>
        public bool? ShowCheckOutStatusIcon { get => this.showCheckOutStatusIcon ?? true; set => SetProperty(ref showCheckOutStatusIcon, value); }
        /// <summary>
        /// 显示客人部分
        /// <para>姓名</para>
        /// </summary>
        public bool? ShowCustomer { get => this.showCustomer ?? true; set => SetProperty(ref showCustomer, value); }
        /// <summary>
        /// 显示时间部分
        /// <para>到期时间</para>
        /// <para>预抵时间</para>
        /// </summary>
        public bool? ShowTime { get => this.showTime ?? true; set => SetProperty(ref showTime, value); }
        /// <summary>
        /// 显示房间备注部分
        /// </summary>
        public bool? ShowRemark { get => this.showRemark ?? true; set => SetProperty(ref showRemark, value); }
        /// <summary>
        /// 显示房间提示部分
        /// </summary>
        public bool? ShowRoomHint { get => this.showRoomHint ?? true; set => SetProperty(ref showRoomHint, value); }
        /// <summary>
        /// 显示区域快速入住按钮
        /// </summary>
        public bool? ShowQuickCheckin { get => this.showQuickCheckin ?? true; set => SetProperty(ref showQuickCheckin, value); }
        /// <summary>
        /// 显示信息标签组
        /// </summary>
        public bool? ShowHintInfo { get => this.showHintInfo ?? true; set => SetProperty(ref showHintInfo, value); }
        /// <summary>
        /// 显示快速提示图标
        /// </summary>
        public bool? ShowIconHintPanel { get => this.showIconHintPanel ?? true; set => SetProperty(ref showIconHintPanel, value); }
        #endregion

        #region RoomAreaView
        /// <summary>
        /// 房间区域页面选中的建筑Id
        /// </summary>
        public int? BuildingSelected { get => this.buildingSelected ?? 0; set => SetProperty(ref buildingSelected, value); }
        #endregion

        /// <summary>
        /// A plain auto-property that bypasses SetProperty and has no null state; every new
        /// instance starts at UserType.Generic.
        /// </summary>
        public UserType UserType { get; set; } = UserType.Generic;

        /// <summary>
        /// 更新地址
        /// </summary>
        public override string GetUpdateUrl()
        {
            // Joins the fixed host to UpdatePath, so each call re-runs the UpdatePath getter and
            // follows the current UpdateSource and AppName. For AppName "Demo" and
            // UpdateSource.Test the path part is "/Demo/Updates/AutoUpdaterStarterTest.xml". If
            // UpdatePath comes back null, string concatenation treats it as empty and only the
            // host remains.
            return "https://updates.example" + UpdatePath;
        }
        /// <summary>
        /// 更新地址后缀
        /// </summary>
        [JsonIgnore]
        public override string UpdatePath
        {
            // Each read has a side effect: it overwrites the inherited _updatePath field directly,
            // without calling SetProperty.
            get
            {
                // The six named sources each map to a fixed file name under "/{AppName}/Updates/".
                // Any other UpdateSource value falls to the discard arm and keeps whatever
                // _updatePath already holds, such as a value given through the setter.
                _updatePath = UpdateSource switch
                {
                    UpdateSource.Bate => $"/{AppName}/Updates/AutoUpdaterStarter.xml",
                    UpdateSource.Test => $"/{AppName}/Updates/AutoUpdaterStarterTest.xml",

                    UpdateSource.Gitee => $"/{AppName}/Updates/AutoUpdaterStarter2.xml",
                    UpdateSource.Github => $"/{AppName}/Updates/AutoUpdaterStarter3.xml",
                    UpdateSource.GitHubLocalhosts => $"/{AppName}/Updates/AutoUpdaterStarter4.xml",
                    UpdateSource.GitHub520 => $"/{AppName}/Updates/AutoUpdaterStarter5.xml",
                    _ => _updatePath
                };
                // Returns the field just assigned, so the caller sees the mapped path for a named
                // source whatever was stored before.
                return _updatePath;
            }
            // A value stored here lasts only while UpdateSource is outside the six mapped cases,
            // because the next read overwrites it for those. With JsonIgnore on the property,
            // System.Text.Json neither writes nor reads it.
            set => SetProperty(ref _updatePath, value);
        }

        #region 系统1

        #region 系统
        /// <summary>
        /// 系统风格
        /// <para>0：经典的wf界面风格</para>
        /// <para>1：带页签的界面风格</para>
        /// </summary>
        public int? SystemStyle { get => this.systemStyle ?? 1; set => SetProperty(ref systemStyle, value); }
        #endregion

        #region 主界面

        /// <summary>
        /// 标题栏背景
        /// </summary>
        public string PageTitleBarBackground { get => this.pageTitleBarBackground ?? ColorTranslator.ToHtml(Color.FromArgb(240, 240, 240)); set => SetProperty(ref pageTitleBarBackground, value); }
        /// <summary>
        /// 标题栏背景
        /// </summary>
        public string PageTitleBarBackground2 { get => this.pageTitleBarBackground2 ?? ColorTranslator.ToHtml(Color.FromArgb(240, 240, 240)); set => SetProperty(ref pageTitleBarBackground2, value); }
        /// <summary>
        /// 标题栏背景
        /// </summary>
        public string PageTitleBarBackground3 { get => this.pageTitleBarBackground3 ?? ColorTranslator.ToHtml(Color.FromArgb(240, 240, 240)); set => SetProperty(ref pageTitleBarBackground3, value); }
        /// <summary>
        /// 标题栏背景
        /// </summary>
        public string PageTitleBarBackground4 { get => this.pageTitleBarBackground4 ?? ColorTranslator.ToHtml(Color.FromArgb(240, 240, 240)); set => SetProperty(ref pageTitleBarBackground4, value); }




        /// <summary>
        /// 程序背景
        /// </summary>
        public string PageBackground { get => this.pageBackground ?? ColorTranslator.ToHtml(Color.FromArgb(225, 229, 228)); set => SetProperty(ref pageBackground, value); }
        /// <summary>
        /// 程序背景2
        /// </summary>
        public string PageBackground2 { get => this.pageBackground2 ?? ColorTranslator.ToHtml(Color.FromArgb(161, 165, 164)); set => SetProperty(ref pageBackground2, value); }
        /// <summary>
        /// 程序背景3
        /// </summary>
        public string PageBackground3 { get => this.pageBackground3 ?? ColorTranslator.ToHtml(Color.FromArgb(193, 197, 196)); set => SetProperty(ref pageBackground3, value); }
        /// <summary>
        /// 程序背景4
        /// </summary>
        public string PageBackground4 { get => this.pageBackground4 ?? ColorTranslator.ToHtml(Color.FromArgb(222, 184, 135)); set => SetProperty(ref pageBackground4, value); }


        /// <summary>
        /// 程序字号
        /// </summary>
        public int? PageFontSize { get => this.pageFontSize ?? 13; set => SetProperty(ref pageFontSize, value); }
        /// <summary>
        /// 程序字号2
        /// </summary>
        public int? PageFontSize2 { get => this.pageFontSize2 ?? 13; set => SetProperty(ref pageFontSize2, value); }
        /// <summary>
        /// 程序字号3
        /// </summary>
        public int? PageFontSize3 { get => this.pageFontSize3 ?? 13; set => SetProperty(ref pageFontSize3, value); }
        /// <summary>
        /// 程序字号4
        /// </summary>
        public int? PageFontSize4 { get => this.pageFontSize4 ?? 13; set => SetProperty(ref pageFontSize4, value); }




        /// <summary>
        /// 标题栏字体
        /// </summary>
        public string PageTitleForeground { get => this.pageTitleForeground ?? ColorTranslator.ToHtml(Color.FromArgb(0, 0, 0)); set => SetProperty(ref pageTitleForeground, value); }
        /// <summary>
        /// 标题栏字体2
        /// </summary>
        public string PageTitleForeground2 { get => this.pageTitleForeground2 ?? ColorTranslator.ToHtml(Color.FromArgb(0, 0, 0)); set => SetProperty(ref pageTitleForeground2, value); }
        /// <summary>
        /// 标题栏字体3
        /// </summary>
        public string PageTitleForeground3 { get => this.pageTitleForeground3 ?? ColorTranslator.ToHtml(Color.FromArgb(0, 0, 0)); set => SetProperty(ref pageTitleForeground3, value); }
        /// <summary>
        /// 标题栏字体4
        /// </summary>
        public string PageTitleForeground4 { get => this.pageTitleForeground4 ?? ColorTranslator.ToHtml(Color.FromArgb(0, 0, 0)); set => SetProperty(ref pageTitleForeground4, value); }




        /// <summary>
        /// 窗体背景
        /// </summary>
        public string PageFormBackground { get => this.pageFormBackground ?? ColorTranslator.ToHtml(Color.FromArgb(241, 241, 241)); set => SetProperty(ref pageFormBackground, value); }
        /// <summary>
        /// 窗体背景2
        /// </summary>
        public string PageFormBackground2 { get => this.pageFormBackground2 ?? ColorTranslator.ToHtml(Color.FromArgb(241, 241, 241)); set => SetProperty(ref pageFormBackground2, value); }
        /// <summary>
        /// 窗体背景3
        /// </summary>
        public string PageFormBackground3 { get => this.pageFormBackground3 ?? ColorTranslator.ToHtml(Color.FromArgb(241, 241, 241)); set => SetProperty(ref pageFormBackground3, value); }
        /// <summary>
        /// 窗体背景4
        /// </summary>
        public string PageFormBackground4 { get => this.pageFormBackground4 ?? ColorTranslator.ToHtml(Color.FromArgb(241, 241, 241)); set => SetProperty(ref pageFormBackground4, value); }


        /// <summary>
        /// 按钮背景
        /// </summary>
        public string PageButtonBackground { get => this.pageButtonBackground ?? ColorTranslator.ToHtml(Color.FromArgb(201, 219, 230)); set => SetProperty(ref pageButtonBackground, value); }
        /// <summary>
        /// 按钮背景2
        /// </summary>
        public string PageButtonBackground2 { get => this.pageButtonBackground2 ?? ColorTranslator.ToHtml(Color.FromArgb(201, 219, 230)); set => SetProperty(ref pageButtonBackground2, value); }
        /// <summary>
        /// 按钮背景3
        /// </summary>
        public string PageButtonBackground3 { get => this.pageButtonBackground3 ?? ColorTranslator.ToHtml(Color.FromArgb(201, 219, 230)); set => SetProperty(ref pageButtonBackground3, value); }
        /// <summary>
        /// 按钮背景4
        /// </summary>
        public string PageButtonBackground4 { get => this.pageButtonBackground4 ?? ColorTranslator.ToHtml(Color.FromArgb(201, 219, 230)); set => SetProperty(ref pageButtonBackground4, value); }

        /// <summary>
        /// 表格背景
        /// </summary>
        public string PageDataGridBackground { get => this.pageDataGridBackground ?? ColorTranslator.ToHtml(Color.FromArgb(255, 255, 255)); set => SetProperty(ref pageDataGridBackground, value); }
        /// <summary>
        /// 表格背景2
        /// </summary>
        public string PageDataGridBackground2 { get => this.pageDataGridBackground2 ?? ColorTranslator.ToHtml(Color.FromArgb(255, 255, 255)); set => SetProperty(ref pageDataGridBackground2, value); }
        /// <summary>
        /// 表格背景3
        /// </summary>
        public string PageDataGridBackground3 { get => this.pageDataGridBackground3 ?? ColorTranslator.ToHtml(Color.FromArgb(255, 255, 255)); set => SetProperty(ref pageDataGridBackground3, value); }
        /// <summary>
        /// 表格背景4
        /// </summary>
        public string PageDataGridBackground4 { get => this.pageDataGridBackground4 ?? ColorTranslator.ToHtml(Color.FromArgb(255, 255, 255)); set => SetProperty(ref pageDataGridBackground4, value); }


        /// <summary>
        /// 字母页标题背景
        /// </summary>
        public string PageTabHeaderBackground { get => this.pageTabHeaderBackground ?? ColorTranslator.ToHtml(Color.FromArgb(0, 128, 0)); set => SetProperty(ref pageTabHeaderBackground, value); }
        /// <summary>
        /// 字母页标题背景2
        /// </summary>
        public string PageTabHeaderBackground2 { get => this.pageTabHeaderBackground2 ?? ColorTranslator.ToHtml(Color.FromArgb(0, 128, 0)); set => SetProperty(ref pageTabHeaderBackground2, value); }
        /// <summary>
        /// 字母页标题背景3
        /// </summary>
        public string PageTabHeaderBackground3 { get => this.pageTabHeaderBackground3 ?? ColorTranslator.ToHtml(Color.FromArgb(0, 128, 0)); set => SetProperty(ref pageTabHeaderBackground3, value); }
        /// <summary>
        /// 字母页标题背景4
        /// </summary>
        public string PageTabHeaderBackground4 { get => this.pageTabHeaderBackground4 ?? ColorTranslator.ToHtml(Color.FromArgb(0, 128, 0)); set => SetProperty(ref pageTabHeaderBackground4, value); }



        /// <summary>
        /// .字母页标题字体
        /// </summary>
        public string PageTabHeaderForeground { get => this.pageTabHeaderForeground ?? ColorTranslator.ToHtml(Color.FromArgb(103, 58, 183)); set => SetProperty(ref pageTabHeaderForeground, value); }
        /// <summary>
        /// .字母页标题字体2
        /// </summary>
        public string PageTabHeaderForeground2 { get => this.pageTabHeaderForeground2 ?? ColorTranslator.ToHtml(Color.FromArgb(103, 58, 183)); set => SetProperty(ref pageTabHeaderForeground2, value); }
        /// <summary>
        /// .字母页标题字体3
        /// </summary>
        public string PageTabHeaderForeground3 { get => this.pageTabHeaderForeground3 ?? ColorTranslator.ToHtml(Color.FromArgb(103, 58, 183)); set => SetProperty(ref pageTabHeaderForeground3, value); }
        /// <summary>
        /// .字母页标题字体4
        /// </summary>
        public string PageTabHeaderForeground4 { get => this.pageTabHeaderForeground4 ?? ColorTranslator.ToHtml(Color.FromArgb(103, 58, 183)); set => SetProperty(ref pageTabHeaderForeground4, value); }
        #endregion

        #region 左侧菜单
        /// <summary>
        /// 菜单风格
        /// <para>1：平行的按钮菜单，分组展示菜单页</para>
        /// <para>2：菜单与功能依次排序，常用功能放到首行</para>
        /// <para>3：单行的，鼠标悬浮显示菜单展开</para>
        /// <para>4：侧滑菜单</para>
        /// </summary>
        public int? LeftMenuTabStyle
        {
            // Null reads as style 1; the setter checks no range, so values outside the 1 to 4
            // listed above are stored and returned as given.
            get => this.leftMenuTabStyle ?? 1; set
            {
                // Assigning null clears the choice, and the getter then gives 1 again.
                SetProperty(ref leftMenuTabStyle, value);
            }
        }
        /// <summary>
        ///  菜单风格
        /// <para>1：平行的按钮菜单，分组展示菜单页</para>
        /// <para>2：菜单与功能依次排序，常用功能放到首行</para>
        /// <para>3：单行的，鼠标悬浮显示菜单展开</para>
        /// <para>4：侧滑菜单</para>
        /// </summary>
        public int? LeftMenuTabStyle2
        {
            // The second set starts on style 2, so each parallel set opens with the menu style
            // matching its number.
            get => this.leftMenuTabStyle2 ?? 2;
            // Accepts any int or null, and null restores the default of 2.
            set
            {
                // Goes through the same base SetProperty as every other setting in this class.
                SetProperty(ref leftMenuTabStyle2, value);
            }
        }
        /// <summary>
        /// 菜单风格
        /// <para>1：平行的按钮菜单，分组展示菜单页</para>
        /// <para>2：菜单与功能依次排序，常用功能放到首行</para>
        /// <para>3：单行的，鼠标悬浮显示菜单展开</para>
        /// <para>4：侧滑菜单</para>
        /// </summary>
        public int? LeftMenuTabStyle3
        {
            // The third set falls back to style 3.
            get => this.leftMenuTabStyle3 ?? 3;
            // There is no check that the value is one of the four listed styles.
            set
            {
                // Writes through SetProperty, and null restores 3.
                SetProperty(ref leftMenuTabStyle3, value);
            }
        }
        /// <summary>
        /// 菜单风格
        /// <para>1：平行的按钮菜单，分组展示菜单页</para>
        /// <para>2：菜单与功能依次排序，常用功能放到首行</para>
        /// <para>3：单行的，鼠标悬浮显示菜单展开</para>
        /// <para>4：侧滑菜单</para>
        /// </summary>
        public int? LeftMenuTabStyle4
        {
            // The fourth set falls back to style 4.
            get => this.leftMenuTabStyle4 ?? 4;
            // Like the other three style setters, it clamps nothing.
            set
            {
                // Storing null here makes the next read give 4.
                SetProperty(ref leftMenuTabStyle4, value);
            }
        }




        /// <summary>
        /// 左侧菜单背景
        /// </summary>
        public string LeftMenuTabBackground
        {
            // Falls back to (24,45,96), which ToHtml gives as "#182D60" because a color from
            // FromArgb is not a named color.
            get => this.leftMenuTabBackground ?? ColorTranslator.ToHtml(Color.FromArgb(24, 45, 96));
            // Any string is stored with no check that it parses as a color.
            set
            {
                // Null clears the stored color, and the getter then returns the fallback again.
                SetProperty(ref leftMenuTabBackground, value);
            }
        }
        /// <summary>
        /// 左侧菜单背景2
        /// </summary>
        public string LeftMenuTabBackground2
        {
            // The second set's menu background falls back to (19,20,50), or "#132432" in hex terms
            // of 0x13, 0x14 and 0x32, written "#131432".
            get => this.leftMenuTabBackground2 ?? ColorTranslator.ToHtml(Color.FromArgb(19, 20, 50));
            // As with the first set, null brings the fallback back on the next read.
            set
            {
                // Stores through the base SetProperty.
                SetProperty(ref leftMenuTabBackground2, value);
            }
        }
        /// <summary>
        /// 左侧菜单背景3
        /// </summary>
        public string LeftMenuTabBackground3
        {
            // The third set falls back to (100,161,94), which ToHtml gives as "#64A15E".
            get => this.leftMenuTabBackground3 ?? ColorTranslator.ToHtml(Color.FromArgb(100, 161, 94));
            // Any string is accepted and none is checked as a color.
            set
            {
                // Null resets this set's menu background to its fallback.
                SetProperty(ref leftMenuTabBackground3, value);
            }
        }
        /// <summary>
        /// 左侧菜单背景4
        /// </summary>
        public string LeftMenuTabBackground4
        {
            // The fourth set falls back to (25,25,112), which ToHtml gives as "#191970".
            get => this.leftMenuTabBackground4 ?? ColorTranslator.ToHtml(Color.FromArgb(25, 25, 112));
            // Null restores the fallback of the fourth set.
            set
            {
                // Stores through SetProperty like the other menu colors.
                SetProperty(ref leftMenuTabBackground4, value);
            }

        }



        /// <summary>
        /// 左侧菜单功能字体
        /// </summary>
        public string LeftMenuTabForeground
        {
            // The menu text falls back to white, "#FFFFFF", in all four sets, so only a user
            // change makes the sets differ here.
            get => this.leftMenuTabForeground ?? ColorTranslator.ToHtml(Color.FromArgb(255, 255, 255));
            // Null returns the menu text to white on the next read.
            set
            {
                // Stores through the base SetProperty.
                SetProperty(ref leftMenuTabForeground, value);
            }
        }
        /// <summary>
        /// 左侧菜单功能字体2
        /// </summary>
        public string LeftMenuTabForeground2
        {
            // Same white fallback as the unsuffixed set.
            get => this.leftMenuTabForeground2 ?? ColorTranslator.ToHtml(Color.FromArgb(255, 255, 255));
            set
            {
                // Null resets this set's menu text to white.
                SetProperty(ref leftMenuTabForeground2, value);
            }
        }
        /// <summary>
        /// 左侧菜单功能字体3
        /// </summary>
        public string LeftMenuTabForeground3
        {
            // Falls back to white, as in the other sets.
            get => this.leftMenuTabForeground3 ?? ColorTranslator.ToHtml(Color.FromArgb(255, 255, 255));
            set
            {
                // Stores through SetProperty.
                SetProperty(ref leftMenuTabForeground3, value);
            }
        }
        /// <summary>
        /// 左侧菜单功能字体4
        /// </summary>
        public string LeftMenuTabForeground4
        {
            // White fallback again, for the fourth set.
            get => this.leftMenuTabForeground4 ?? ColorTranslator.ToHtml(Color.FromArgb(255, 255, 255));
            set
            {
                // Null resets this set's menu text to white.
                SetProperty(ref leftMenuTabForeground4, value);
            }
        }





        /// <summary>
        /// 左侧菜单选择背景
        /// </summary>
        public string LeftMenuTabSelectionBackground
        {
            // The selected-item highlight falls back to (214,182,108), which ToHtml gives as
            // "#D6B66C".
            get => this.leftMenuTabSelectionBackground ?? ColorTranslator.ToHtml(Color.FromArgb(214, 182, 108));
            // Null restores the highlight fallback.
            set
            {
                // Stores through the base SetProperty.
                SetProperty(ref leftMenuTabSelectionBackground, value);
            }
        }
        /// <summary>
        /// 左侧菜单选择背景2
        /// </summary>
        public string LeftMenuTabSelectionBackground2
        {
            // Same highlight fallback as the first set.
            get => this.leftMenuTabSelectionBackground2 ?? ColorTranslator.ToHtml(Color.FromArgb(214, 182, 108));
            set
            {
                // Null resets the second set's highlight.
                SetProperty(ref leftMenuTabSelectionBackground2, value);
            }
        }
        /// <summary>
        /// 左侧菜单选择背景3
        /// </summary>
        public string LeftMenuTabSelectionBackground3
        {
            // The third set uses the same highlight fallback.
            get => this.leftMenuTabSelectionBackground3 ?? ColorTranslator.ToHtml(Color.FromArgb(214, 182, 108));
            set
            {
                // Stores through SetProperty, and null restores the fallback.
                SetProperty(ref leftMenuTabSelectionBackground3, value);
            }
        }
        /// <summary>
        /// 左侧菜单选择背景4
        /// </summary>
        public string LeftMenuTabSelectionBackground4
        {
            // The fourth set keeps the same (214,182,108) fallback, so the highlight color matches
            // across all sets until changed.
            get => this.leftMenuTabSelectionBackground4 ?? ColorTranslator.ToHtml(Color.FromArgb(214, 182, 108));
            set
            {
                // Null resets the fourth set's highlight to that shared fallback.
                SetProperty(ref leftMenuTabSelectionBackground4, value);
            }
        }
        #endregion

        #region 首页

        #region MainPage
        /// <summary>
        /// 主页顶部色
        /// <para>Pnl_Top背景色</para>
        /// </summary>
        public string MainPageTopBackground { get => this.mainPageTopBackground ?? ColorTranslator.ToHtml(Color.FromArgb(241, 241, 241)); set => SetProperty(ref mainPageTopBackground, value); }
        /// <summary>
        /// 主页顶部色2
        /// </summary>
        public string MainPageTopBackground2 { get => this.mainPageTopBackground2 ?? ColorTranslator.ToHtml(Color.FromArgb(241, 241, 241)); set => SetProperty(ref mainPageTopBackground2, value); }
        /// <summary>
        /// 主页顶部色3
        /// </summary>
        public string MainPageTopBackground3 { get => this.mainPageTopBackground3 ?? ColorTranslator.ToHtml(Color.FromArgb(241, 241, 241)); set => SetProperty(ref mainPageTopBackground3, value); }
        /// <summary>
        /// 主页顶部色4
        /// </summary>
        public string MainPageTopBackground4 { get => this.mainPageTopBackground4 ?? ColorTranslator.ToHtml(Color.FromArgb(241, 241, 241)); set => SetProperty(ref mainPageTopBackground4, value); }

        /// <summary>
        /// 主页下方页面窗体
        /// <para>Pnl_Greeting背景色</para>
        /// </summary>
        public string MainPageBottomBackground { get => this.mainPageBottomBackground ?? ColorTranslator.ToHtml(Color.FromArgb(242, 242, 242)); set => SetProperty(ref mainPageBottomBackground, value); }
        /// <summary>
        /// 主页下方页面窗体2
        /// </summary>
        public string MainPageBottomBackground2 { get => this.mainPageBottomBackground2 ?? ColorTranslator.ToHtml(Color.FromArgb(242, 242, 242)); set => SetProperty(ref mainPageBottomBackground2, value); }
        /// <summary>
        /// 主页下方页面窗体3
        /// </summary>
        public string MainPageBottomBackground3 { get => this.mainPageBottomBackground3 ?? ColorTranslator.ToHtml(Color.FromArgb(242, 242, 242)); set => SetProperty(ref mainPageBottomBackground3, value); }
        /// <summary>
        /// 主页下方页面窗体4
        /// </summary>
        public string MainPageBottomBackground4 { get => this.mainPageBottomBackground4 ?? ColorTranslator.ToHtml(Color.FromArgb(242, 242, 242)); set => SetProperty(ref mainPageBottomBackground4, value); }

        #endregion

        #region HomeView
        /// <summary>
        /// 房间状态主页折叠面板折叠菜单背景
        /// <para>折叠面板头部窗体</para>
        /// </summary>
        public string RoomStatusPageExpanderHeaderBackground { get => this.roomStatusPageExpanderHeaderBackground ?? ColorTranslator.ToHtml(Color.FromArgb(240, 240, 240)); set => SetProperty(ref roomStatusPageExpanderHeaderBackground, value); }
        /// <summary>
        /// 房间状态主页折叠面板折叠菜单背景2
        /// <para>折叠面板头部窗体</para>
        /// </summary>
        public string RoomStatusPageExpanderHeaderBackground2 { get => this.roomStatusPageExpanderHeaderBackground2 ?? ColorTranslator.ToHtml(Color.FromArgb(240, 240, 240)); set => SetProperty(ref roomStatusPageExpanderHeaderBackground2, value); }

        /// <summary>
        /// 房间状态主页折叠面板折叠菜单背景3
        /// <para>折叠面板头部窗体</para>
        /// </summary>
        public string RoomStatusPageExpanderHeaderBackground3 { get => this.roomStatusPageExpanderHeaderBackground3 ?? ColorTranslator.ToHtml(Color.FromArgb(240, 240, 240)); set => SetProperty(ref roomStatusPageExpanderHeaderBackground3, value); }
        /// <summary>
        /// 房间状态主页折叠面板折叠菜单背景4
        /// <para>折叠面板头部窗体</para>
        /// </summary>
        public string RoomStatusPageExpanderHeaderBackground4 { get => this.roomStatusPageExpanderHeaderBackground4 ?? ColorTranslator.ToHtml(Color.FromArgb(240, 240, 240)); set => SetProperty(ref roomStatusPageExpanderHeaderBackground4, value); }



        /// <summary>
        /// 房间状态主页折叠面板房间窗体背景
        /// <para>折叠面板主体窗体</para>
        /// </summary>
        public string RoomStatusPageExpanderBodyBackground { get => this.roomStatusPageExpanderBodyBackground ?? ColorTranslator.ToHtml(Color.FromArgb(255, 255, 255)); set => SetProperty(ref roomStatusPageExpanderBodyBackground, value); }

        /// <summary>
        /// 房间状态主页折叠面板房间窗体背景2
        /// <para>折叠面板主体窗体</para>
        /// </summary>
        public string RoomStatusPageExpanderBodyBackground2 { get => this.roomStatusPageExpanderBodyBackground2 ?? ColorTranslator.ToHtml(Color.FromArgb(255, 255, 255)); set => SetProperty(ref roomStatusPageExpanderBodyBackground2, value); }
        /// <summary>
        /// 房间状态主页折叠面板房间窗体背景3
        /// <para>折叠面板主体窗体</para>
        /// </summary>
        public string RoomStatusPageExpanderBodyBackground3 { get => this.roomStatusPageExpanderBodyBackground3 ?? ColorTranslator.ToHtml(Color.FromArgb(255, 255, 255)); set => SetProperty(ref roomStatusPageExpanderBodyBackground3, value); }

        /// <summary>
        /// 房间状态主页折叠面板房间窗体背景4
        /// <para>折叠面板主体窗体</para>
        /// </summary>
        public string RoomStatusPageExpanderBodyBackground4 { get => this.roomStatusPageExpanderBodyBackground4 ?? ColorTranslator.ToHtml(Color.FromArgb(255, 255, 255)); set => SetProperty(ref roomStatusPageExpanderBodyBackground4, value); }
        #endregion
        #endregion

        #endregion
    }
}
