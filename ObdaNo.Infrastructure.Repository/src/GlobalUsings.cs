// The usings several repository files rely on without writing them.
global using Domain.IRepository.UnitOfWorks;
global using Domain.Model;
global using Infrastructure.Repository;
global using Infrastructure.Shared.Extensions;
global using ObdaNo.Domain.IRepository;
global using ObdaNo.Domain.Model.Entities;
global using SqlSugar;
