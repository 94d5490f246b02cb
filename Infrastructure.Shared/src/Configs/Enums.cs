namespace Infrastructure.Shared.Configs
{
    /// <summary>
    /// 升级源
    /// </summary>
    public enum UpdateSource
    {
        Stable,
        Test,
        Github,
        Gitee,
        Gitlab,
        TestGithub,
        localhost_Gitee,
        localhost_HTTPS_ralbenex_net,
        AliyunOss,
        YiDongOss,
        Debug,
        Bate,
        GitHubLocalhosts,
        GitHub520,
        国内,
        国内测试,
        国内新,
        国内新2,
        国内新3,
        国内新4,
    }

    /// <summary>
    /// 登录界面风格（值与 SetupConfig.LoginViewStyle 对应）
    /// </summary>
    public enum LoginViewStyle
    {
        V1 = 1,
        V2 = 2,
    }

    /// <summary>
    /// 主界面风格（值与 SetupConfig.MainViewStyle 对应）
    /// </summary>
    public enum MainViewStyle
    {
        V1 = 1,
        V2 = 2,
        V3 = 3,
        V4 = 4,
        V5 = 5,
    }

    /// <summary>
    /// 新发卡器注册方式
    /// </summary>
    public enum NewReaderRegisterMode
    {
        /// <summary>
        /// 旧注册方式
        /// </summary>
        OldRegisterMode = 0,
        /// <summary>
        /// 新注册方式
        /// </summary>
        NewRegisterMode = 1,
    }
}
