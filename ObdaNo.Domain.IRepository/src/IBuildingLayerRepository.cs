using Domain.IRepository;
using ObdaNo.Domain.Model.Entities;

namespace ObdaNo.Domain.IRepository;

public interface IBuildingLayerRepository : IBaseRepository<BuildingLayer>
{
}
