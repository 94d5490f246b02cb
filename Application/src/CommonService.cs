/*
 * Reads details about the caller of the current HTTP request. The user id and computer name come
 * from request headers, and the remote and local IPv4 addresses come from the context. Each method
 * returns an empty string when there is no current HttpContext.
 */
using Application.Contracts;
using Domain.Shared.Services;
using Furion;
using Furion.DependencyInjection;
using Microsoft.AspNetCore.Http;
using System.Net;

namespace Application;

public class CommonService : SharedService, ICommonService, ITransient, IPrivateDependency
{
    /// <summary>
    /// 获取用户Id - 当前登录用户
    /// </summary>
    /// <returns></returns>
    public string GetUserId()
    {
        // Header values are URL-decoded, so percent-encoded values such as non-ASCII names come
        // back in their original form. A missing header yields an empty string.
        return WebUtility.UrlDecode(App.HttpContext?.Request.Headers["UserId"].ToString() ?? "");
    }

    /// <summary>
    /// 登录用户所在计算机名
    /// </summary>
    /// <returns></returns>
    public string GetUserComputerName()
    {
        return WebUtility.UrlDecode(App.HttpContext?.Request.Headers["UserHostName"].ToString() ?? "");
    }

    /// <summary>
    /// 登录用户远程IP地址
    /// </summary>
    /// <returns></returns>
    public string GetRemoteIpAddress()
    {
        return App.HttpContext?.GetRemoteIpAddressToIPv4() ?? "";
    }

    /// <summary>
    /// 本地IP地址
    /// </summary>
    /// <returns></returns>
    public string GetLocalIpAddress()
    {
        return App.HttpContext?.GetLocalIpAddressToIPv4() ?? "";
    }
}
