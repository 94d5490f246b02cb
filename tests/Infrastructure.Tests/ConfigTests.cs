using Infrastructure.Shared.Configs;
using Infrastructure.Shared.JsonConverters;
using System.Text.Json.Serialization;

namespace Infrastructure.Tests;

public class ConfigTests
{
    public class TestsConfig : Config
    {
        private string? _password;
        [JsonConverter(typeof(EncryptPasswordConverter))]
        public string? Password { get => _password; set => SetProperty(ref _password, value); }
    }

    [Fact]
    public async Task A_saved_config_reads_back_with_its_password_not_in_plain_text()
    {
        var service = new ConfigService<TestsConfig>();
        Assert.False(File.Exists(service.ConfigFilePath));
        try
        {
            var fresh = await service.GetConfigAsync();
            Assert.Null(fresh.Exception);
            Assert.Null(fresh.Password);

            fresh.Password = "Secret#123";
            fresh.RemoteServerIp = "127.0.0.1";
            fresh.RemoteServerPort = 5024;
            fresh.UpdateSource = UpdateSource.Gitee;
            await service.SaveConfigAsync(fresh);

            Assert.DoesNotContain("Secret#123", File.ReadAllText(service.ConfigFilePath));
            var read = service.GetConfig();
            Assert.Equal("Secret#123", read.Password);
            Assert.Equal(UpdateSource.Gitee, read.UpdateSource);
            Assert.Equal("http://127.0.0.1:5024", read.ServerBaseAddress);

            File.WriteAllText(service.ConfigFilePath, "{ not json");
            Assert.NotNull(service.GetConfig().Exception);
        }
        finally
        {
            File.Delete(service.ConfigFilePath);
        }
    }

    [Fact]
    public void SetupConfig_saves_to_the_file_it_was_loaded_from()
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".SetupConfig.json");
        try
        {
            var config = SetupConfig.Load(path);
            Assert.Null(config.NewReaderRegisterMode);
            config.CuxSoftWareName = "Lock manager";
            config.NewReaderRegisterMode = NewReaderRegisterMode.NewRegisterMode;
            config.MainViewStyle = 3;
            config.Save();

            Assert.Contains("\"NewReaderRegisterMode\": 1", File.ReadAllText(path));
            var read = SetupConfig.Load(path);
            Assert.Equal("Lock manager", read.CuxSoftWareName);
            Assert.Equal(NewReaderRegisterMode.NewRegisterMode, read.NewReaderRegisterMode);
            Assert.Equal(MainViewStyle.V3, (MainViewStyle)read.MainViewStyle!);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void AppSettingsX_defaults_to_port_5024_and_keeps_saved_urls_and_manager()
    {
        File.Delete(AppSettingsX.FilePath);
        try
        {
            var settings = AppSettingsX.Load();
            Assert.Equal("http://0.0.0.0:5024", settings.urls);

            settings.urls = "http://0.0.0.0:5034";
            settings.Manager = new Manager { Url = "http://127.0.0.1:53366", ExitWhenNoClients = true, ExitDelaySeconds = 30 };
            settings.Save();

            var read = AppSettingsX.Load();
            Assert.Equal("http://0.0.0.0:5034", read.urls);
            Assert.Equal("http://127.0.0.1:53366", read.Manager.Url);
            Assert.True(read.Manager.ExitWhenNoClients);
            Assert.Equal(30, read.Manager.ExitDelaySeconds);
        }
        finally
        {
            File.Delete(AppSettingsX.FilePath);
        }
    }
}
