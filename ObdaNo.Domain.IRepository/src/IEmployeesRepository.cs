using Domain.IRepository;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Domain.IRepository;

public interface IEmployeesRepository : IBaseRepository<Employees>
{
}
