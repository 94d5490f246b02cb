namespace ObdaNo.Infrastructure.Repository;

/// <summary>
///     员工部门仓储实现类
/// </summary>
public class DepartmentRepository(IUnitOfWorkManage unitOfWorkManage)
    : BaseRepository<Department>(unitOfWorkManage), IDepartmentRepository;
