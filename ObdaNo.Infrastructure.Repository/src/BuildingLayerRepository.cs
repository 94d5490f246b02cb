/*
 * Offers BuildingLayer data access solely through the inherited base repository, built on the
 * unit-of-work manager and registered as a Furion transient service.
 */
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;

using Furion.DependencyInjection;

using Infrastructure.Repository;

namespace ObdaNo.Infrastructure.Repository;

public class BuildingLayerRepository : BaseRepository<BuildingLayer>, IBuildingLayerRepository,ITransient
{
	public BuildingLayerRepository(global::Domain.IRepository.UnitOfWorks.IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
	{
	}
}
