namespace ObdaNo.Infrastructure.Repository;

/// <summary>
///     房客类型
/// </summary>
public class CustomerTypeRepository(IUnitOfWorkManage unitOfWorkManage)
    : BaseRepository<CustomerType>(unitOfWorkManage), ICustomerTypeRepository;
