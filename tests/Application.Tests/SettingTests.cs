using ObdaNo.Application.Contracts;
using ObdaNo.Domain.Model.Entities;

namespace Application.Tests;

public class SettingTests
{
    [Fact]
    public async Task The_authorization_key_is_stored_encrypted_and_reads_back_decrypted()
    {
        await using var admin = Host.As("Admin");
        var settings = admin.Get<ISysVarDefineServices>();
        var before = (await settings.Query(s => s.GroupID == "System" && s.VarName == "AuthorKey")).SingleOrDefault();
        var value = "TEST" + Host.Code();
        try
        {
            var saved = await settings.AddOrUpdate(new SysVarDefine { GroupID = "System", VarName = "AuthorKey", VarValue = value });
            Assert.True(saved.Succeeded, saved.Errors);

            var stored = (await settings.Query(s => s.GroupID == "System" && s.VarName == "AuthorKey")).Single();
            Assert.NotEqual(value, stored.VarValue);
            var read = await settings.Read(new SysVarDefine { GroupID = "System", VarName = "AuthorKey" });
            Assert.Equal(value, read.Data!.VarValue);
        }
        finally
        {
            // The key is one row of the shared database: put back what stood there (as stored).
            if (before == null)
                await settings.Delete(s => s.GroupID == "System" && s.VarName == "AuthorKey");
            else
                await settings.Update(before);
        }
    }
}
