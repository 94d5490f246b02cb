namespace ObdaNo.Infrastructure.Repository;

/// <summary>
///     员工仓储实现类
/// </summary>
public class EmployeesRepository(IUnitOfWorkManage unitOfWorkManage)
    : BaseRepository<Employees>(unitOfWorkManage), IEmployeesRepository;
