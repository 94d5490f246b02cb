using Furion.DependencyInjection;
using Furion.Localization;
using System.Diagnostics.CodeAnalysis;
using Domain.Shared;
namespace ObdaNo.Domain.Shared
{
    /// <summary>
    /// Numbered operator function permissions; the numbers are stored and used in the localization
    /// key "FuncID" plus number, so existing values must not be renumbered.
    /// </summary>
    public class SysFunctionsConsts
    {
        /// <summary>
        /// 更改登陆密码
        /// </summary>
        public const int 更改登陆密码 = 1;

        /// <summary>
        /// 部门设置
        /// </summary>
        public const int 部门设置 = 2;
        /// <summary>
        /// 用户管理
        /// </summary>
        public const int 用户管理 = 3;

        /// <summary>
        /// 系统设置
        /// </summary>
        public const int 系统设置 = 4;

        /// <summary>
        /// 数据备份
        /// </summary>
        public const int 数据备份 = 5;

        /// <summary>
        /// 数据还原
        /// </summary>
        public const int 数据还原 = 6;
        /// <summary>
        /// 更改数据库密码(网络版可用)
        /// </summary>
        public const int 更改数据库密码_网络版可用_ = 7;

        /// <summary>
        /// 客房类别
        /// </summary>
        public const int 客房类别 = 8;

        /// <summary>
        /// 楼栋信息
        /// </summary>
        public const int 楼栋信息 = 9;
        /// <summary>
        /// 区域信息
        /// </summary>
        public const int 区域信息 = 10;
        /// <summary>
        /// 客房信息
        /// </summary>
        public const int 客房信息 = 11;
        /// <summary>
        /// 入住发卡
        /// </summary>
        public const int 入住发卡 = 12;
        /// <summary>
        /// 无卡退房
        /// </summary>
        public const int 无卡退房 = 13;
        /// <summary>
        /// 更改有效期
        /// </summary>
        public const int 更改有效期 = 14;
        /// <summary>
        /// 更换客房
        /// </summary>
        public const int 更换客房 = 15;
        /// <summary>
        /// 挂失卡
        /// </summary>
        public const int 挂失卡 = 16;
        /// <summary>
        /// 取消挂失卡
        /// </summary>
        public const int 取消挂失卡 = 17;
        /// <summary>
        /// 总卡
        /// </summary>
        public const int 总卡 = 18;

        /// <summary>
        /// 楼栋卡
        /// </summary>
        public const int 楼栋卡 = 19;
        /// <summary>
        /// 楼层卡
        /// </summary>
        public const int 楼层卡 = 20;
        /// <summary>
        /// 应急卡
        /// </summary>
        public const int 应急卡 = 21;
        /// <summary>
        /// 房间设置卡
        /// </summary>
        public const int 房间设置卡 = 22;
        /// <summary>
        /// 区域设置卡
        /// </summary>
        public const int 区域设置卡 = 23;
        /// <summary>
        /// 清除区域卡
        /// </summary>
        public const int 清除区域卡 = 24;
        /// <summary>
        /// 清除卡
        /// </summary>
        public const int 清除卡 = 25;

        /// <summary>
        /// 锁体设置卡
        /// </summary>
        public const int 锁体设置卡 = 26;
        /// <summary>
        /// 校时卡
        /// </summary>
        public const int 校时卡 = 27;
        /// <summary>
        /// 数据卡
        /// </summary>
        public const int 数据卡 = 28;
        /// <summary>
        /// 制卡记录
        /// </summary>
        public const int 制卡记录 = 29;
        /// <summary>
        /// 卡片使用统计
        /// </summary>
        public const int 卡片使用统计 = 30;
        /// <summary>
        /// 在住客人查询
        /// </summary>
        public const int 在住客人查询 = 31;
        /// <summary>
        /// 操作员报表
        /// </summary>
        public const int 操作员报表 = 32;
        /// <summary>
        /// 查询无卡退房记录
        /// </summary>
        public const int 查询无卡退房记录 = 33;
        /// <summary>
        /// 客人入住信息
        /// </summary>
        public const int 客人入住信息查询 = 34;
        /// <summary>
        /// 查看开门记录
        /// </summary>
        public const int 查看开门记录 = 35;
        /// <summary>
        /// 后备宾客卡
        /// </summary>
        public const int 后备宾客卡 = 36;
        /// <summary>
        /// 退房卡
        /// </summary>
        public const int 退房卡 = 37;
        /// <summary>
        /// 多门卡
        /// </summary>
        public const int 多门卡 = 38;
        /// <summary>
        /// 退房回收卡片
        /// </summary>
        public const int 退房_回收卡片 = 39;
        /// <summary>
        /// 更改房态
        /// </summary>
        public const int 更改房态 = 40;
        /// <summary>
        /// 预订入住
        /// </summary>
        public const int 预订入住 = 41;
        /// <summary>
        /// 补卡
        /// </summary>
        public const int 补卡 = 42;
        /// <summary>
        /// 加房
        /// </summary>
        public const int 加房 = 43;
        /// <summary>
        /// 房态图显示设置
        /// </summary>
        public const int 房态图显示设置 = 44;
        /// <summary>
        /// 自动备份设置
        /// </summary>
        public const int 自动备份设置 = 45;
        /// <summary>
        /// 数据清理
        /// </summary>
        public const int 数据清理 = 46;
        /// <summary>
        /// 制多门卡记录
        /// </summary>
        public const int 制多门卡记录 = 47;
        /// <summary>
        /// 入住登记增加计次消费
        /// </summary>
        public const int 入住登记增加计次消费 = 48;
        /// <summary>
        /// 消费登记减少剩余次数
        /// </summary>
        public const int 消费登记减少剩余次数 = 49;
        /// <summary>
        /// 计次消费卡管理
        /// </summary>
        public const int 计次消费卡管理 = 50;
        /// <summary>
        /// 消费记录查询
        /// </summary>
        public const int 消费记录查询 = 51;
        /// <summary>
        /// 消费类别定义
        /// </summary>
        public const int 消费类别定义 = 52;
        /// <summary>
        /// 客单查看
        /// </summary>
        public const int 客单查看 = 53;
        /// <summary>
        /// 楼层信息
        /// </summary>
        public const int 楼层信息 = 54;
        /// <summary>
        /// 证件类型
        /// </summary>
        public const int 证件类型 = 55;
        /// <summary>
        /// 打开计次消费主窗口
        /// </summary>
        public const int 打开计次消费主窗口 = 56;
        /// <summary>
        /// 打开制卡主窗口
        /// </summary>
        public const int 打开制卡主窗口 = 57;
        /// <summary>
        /// 查看锁体信息
        /// </summary>
        public const int 查看锁体信息 = 58;
        /// <summary>
        /// 查看历史单据
        /// </summary>
        public const int 查看历史单据 = 59;
        /// <summary>
        /// 下载房间信息
        /// </summary>
        public const int 下载房间信息到手持机 = 60;
        /// <summary>
        /// 打开查询主窗口
        /// </summary>
        public const int 打开查询主窗口 = 61;
        /// <summary>
        /// 打开系统维护主窗口
        /// </summary>
        public const int 系统维护主窗口 = 62;
        /// <summary>
        /// 打开门锁设置主窗口
        /// </summary>
        public const int 门锁设置主窗口 = 63;
        /// <summary>
        /// 打开数据维护主窗口
        /// </summary>
        public const int 数据维护主窗口 = 64;
        /// <summary>
        /// 打开主窗口
        /// </summary>
        public const int 打开主窗口 = 65;
        /// <summary>
        /// 应退房报表
        /// </summary>
        public const int 应退房报表 = 66;
        /// <summary>
        /// 用户管理中FIAS服务管理
        /// </summary>
        public const int FIAS服务管理 = 67;
        /// <summary>
        /// 身份
        /// </summary>
        public const int 身份 = 68;

        /// <summary>
        /// 学位
        /// </summary>
        public const int 学位 = 69;
        /// <summary>
        /// 学历
        /// </summary>
        public const int 学历 = 70;
        /// <summary>
        /// 省份
        /// </summary>
        public const int 省份 = 71;
        /// <summary>
        /// 系统日志
        /// </summary>
        public const int 系统日志 = 72;
        /// <summary>
        /// 系统语言管理
        /// </summary>
        public const int 系统语言管理 = 73;
        /// <summary>
        /// 民族
        /// </summary>
        public const int 民族 = 74;

        /// <summary>
        /// 电梯卡
        /// </summary>
        public const int 电梯卡 = 75;

        /// <summary>
        /// 入网卡
        /// </summary>
        public const int 入网卡 = 76;
        /// <summary>
        /// 退网卡
        /// </summary>
        public const int 退网卡 = 77;
        /// <summary>
        /// 客户类型
        /// </summary>
        public const int 客户类型 = 78;
        /// <summary>
        /// 登录手持机
        /// </summary>
        public const int 登录手持机 = 79;

    }
    /// <summary>
    /// Resolves a function id to a SysType with its localized name from the key "FuncID" followed
    /// by the id, for example id 12 reads "FuncID12".
    /// </summary>
    public class SysFunctions : ISingleton
    {
        /// <summary>
        /// 根据功能Id，获取功能实例
        /// </summary>
        /// <returns>返回值不缓存，每次返回都是新值</returns>
        public SysType this[int funcId]
        {
            get
            {
                // A new object is created for every lookup.
                SysType sysType = new();
                sysType.TypeCode = funcId;
                // Any int is accepted; an id without a resource entry still gets whatever L.Text
                // returns for a missing key.
                sysType.TypeName = L.Text["FuncID" + funcId.ToString()];
                return sysType;
            }
        }
    }  
    /// <summary>
    /// Numbers of the function groups, starting at 0; 未定义 (9) has no matching property in
    /// SysFunctionsGroup.
    /// </summary>
    public class SysFunctionsGroupConsts
    {
        /// <summary>
        /// 卡片管理
        /// </summary>
        public const int 卡片管理 = 0;

        /// <summary>
        /// 查询报表
        /// </summary>
        public const int 查询报表 = 1;

        /// <summary>
        /// 门锁设置
        /// </summary>
        public const int 门锁设置 = 2;

        /// <summary>
        /// 系统维护
        /// </summary>
        public const int 系统维护 = 3;

        /// <summary>
        /// 入住管理
        /// </summary>
        public const int 入住管理 = 4;

        /// <summary>
        /// 计次消费
        /// </summary>
        public const int 计次消费 = 5;

        /// <summary>
        /// 挂失与取消挂失
        /// </summary>
        public const int 挂失与取消挂失 = 6;

        /// <summary>
        /// 数据维护
        /// </summary>
        public const int 数据维护 = 7;

        /// <summary>
        /// 手持机
        /// </summary>
        public const int 手持机 = 8;

        /// <summary>
        /// 未定义
        /// </summary>
        public const int 未定义 = 9;
    }  
    /// <summary>
    /// 功能组类型
    /// </summary>
    public class SysFunctionsGroup : ISingleton
    {
        /// <summary>
        /// Each group is created once with its constant as TypeCode; only the localized name is
        /// refreshed on every read.
        /// </summary>
        [AllowNull]
        public SysType CardManagement
        {
            get
            {
                field ??= new() { TypeCode = SysFunctionsGroupConsts.卡片管理 };
                // The localization key is the property name, so names such as SystemMaitenance,
                // LostOrCacel and Handsim must be kept as spelled to keep matching their resource
                // keys.
                field.TypeName = L.Text[nameof(CardManagement)];
                return field;
            }
        }
        [AllowNull]
        public SysType QueriesReports
        {
            get
            {
                field ??= new() { TypeCode = SysFunctionsGroupConsts.查询报表 };
                field.TypeName = L.Text[nameof(QueriesReports)];
                return field;
            }
        }
        [AllowNull]
        public SysType LockSetting
        {
            get
            {
                field ??= new() { TypeCode = SysFunctionsGroupConsts.门锁设置 };
                field.TypeName = L.Text[nameof(LockSetting)];
                return field;
            }
        }
        [AllowNull]
        public SysType SystemMaitenance
        {
            get
            {
                field ??= new() { TypeCode = SysFunctionsGroupConsts.系统维护 };
                field.TypeName = L.Text[nameof(SystemMaitenance)];
                return field;
            }
        }
        [AllowNull]
        public SysType CheckinManagement
        {
            get
            {
                field ??= new() { TypeCode = SysFunctionsGroupConsts.入住管理 };
                field.TypeName = L.Text[nameof(CheckinManagement)];
                return field;
            }
        }
        [AllowNull]
        public SysType TimesConsumption
        {
            get
            {
                field ??= new() { TypeCode = SysFunctionsGroupConsts.计次消费 };
                field.TypeName = L.Text[nameof(TimesConsumption)];
                return field;
            }
        }
        /// <summary>
        /// TypeCode 6 groups both reporting a card as lost and cancelling that report under one
        /// permission group.
        /// </summary>
        [AllowNull]
        public SysType LostOrCacel
        {
            get
            {
                field ??= new() { TypeCode = SysFunctionsGroupConsts.挂失与取消挂失 };
                field.TypeName = L.Text[nameof(LostOrCacel)];
                return field;
            }
        }
        [AllowNull]
        public SysType DataMaintenance
        {
            get
            {
                field ??= new() { TypeCode = SysFunctionsGroupConsts.数据维护 };
                field.TypeName = L.Text[nameof(DataMaintenance)];
                return field;
            }
        }
        /// <summary>
        /// This group uses the last defined value 8; the value 9 for "undefined" is left out of the
        /// instances here.
        /// </summary>
        [AllowNull]
        public SysType Handsim
        {
            get
            {
                field ??= new() { TypeCode = SysFunctionsGroupConsts.手持机 };
                field.TypeName = L.Text[nameof(Handsim)];
                return field;
            }
        }
    }
}
