using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts;
using ObdaNo.Application.Contracts.Dtos.Employees;
using ObdaNo.Domain.Model.Entities;

namespace Application.Tests;

public class OperatorTests
{
    /// <summary>Admin creates an operator with a password; returns its EmpID.</summary>
    internal static async Task<string> CreateOperator(string password)
    {
        await using var admin = Host.As("Admin");
        var empId = "T" + Host.Code();
        var created = await admin.Get<IEmployeesServices>().Create(new CreateEmployeesDto { EmpID = empId, EmpName = "Test " + empId, OptPSW = password });
        Assert.True(created.Succeeded, created.Errors);
        return empId;
    }

    [Fact]
    public async Task Operator_created_by_Admin_logs_in_with_its_password_and_a_wrong_one_is_refused()
    {
        var empId = await CreateOperator("4711");

        await using var scope = Host.As(empId);
        var employees = scope.Get<IEmployeesServices>();
        var stored = (await employees.Query(e => e.EmpID == empId)).Single();
        Assert.NotEqual("4711", stored.OptPSW);

        var ok = await employees.Login(new LoginDto { UserId = empId, Password = "4711", HostIp = "127.0.0.1", HostName = "tests" });
        Assert.True(ok.Succeeded, ok.Errors);
        Assert.Equal(empId, ok.Data!.EmpID);

        var wrong = await employees.Login(new LoginDto { UserId = empId, Password = "4712", HostIp = "127.0.0.1", HostName = "tests" });
        Assert.False(wrong.Succeeded);
    }
}
