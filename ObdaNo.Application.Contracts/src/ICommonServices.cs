/*
 * Extends the shared common-service contracts, is registered with Furion as a transient
 * dependency, and adds one member that turns a DateTime into an int.
 */
using System;
using Application.Contracts;
using Domain.Shared.Services;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 公共服务
    /// </summary>
    public interface ICommonServices : ICommonService, ISharedService, ITransient, IPrivateDependency
    {
        int GetIDDate(DateTime dateTime);
    }
}
