/*
 * Copies an older system's data, from either a SQL Server database or an Access file, into the
 * database this service writes to, using SqlSugar. RestoreOldDatabaseCore first validates the
 * connection details and builds a connection string. It then opens a separate SqlSugarScope on the
 * source, probes it, and walks a fixed list of tables in order. Each table's rows are read from
 * the source, reshaped and upserted into Db by deleting on a natural key and inserting. All writes
 * share one transaction on Db that is committed at the end or rolled back and rethrown, and later
 * tables look up rows written by earlier ones, so block order matters.
 */
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.Model.Entities;
using Furion.DataEncryption;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Infrastructure.Shared.Extensions;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Z.ExtensionMethods.VB;
using SqlSugar;
using System;
using Serilog;
using Furion.Localization;

namespace ObdaNo.Application;

public partial class DatabaseBackupLogServices : global::Application.BaseServices<DatabaseBackupLog>, IDatabaseBackupLogServices, ITransient, IDynamicApiController
{
    /// <summary>
    /// 导入旧系统数据库数据
    /// </summary>
    private async Task<ResultDto> RestoreOldDatabaseCore(MigrateOldDataDto migrateOldDataDto)
    {
        // Only the exact, case-sensitive string "SqlServer" selects the SQL Server path. Every
        // other value, null included, falls through to the Access branch, which needs an Access
        // file path instead of a server and database name.
        if (migrateOldDataDto.DbType == "SqlServer")
        {
            string conn;
            // Server and database name are checked first because both authentication modes need
            // them. Each missing value returns a localized Fail result before any database is
            // touched.
            if (migrateOldDataDto.DbServer.IsNullOrEmpty())
                return Fail(L.Text["请输入旧系统数据库服务器地址"]);
            if (migrateOldDataDto.DbName.IsNullOrEmpty())
                return Fail(L.Text["请输入旧系统数据库名称"]);

            // With Windows authentication the process identity logs in (Integrated Security=SSPI),
            // so no user name or password is asked for and DbUser and DbPwd are not used.
            if (migrateOldDataDto.UseWindowAuth)
            {
                // DbConnectionStringBuilder is used as a generic key/value builder, so each value
                // is escaped as needed when ConnectionString is read instead of being pasted into
                // the string by hand.
                var builder = new DbConnectionStringBuilder();
                builder["Data Source"] = migrateOldDataDto.DbServer;
                builder["Initial Catalog"] = migrateOldDataDto.DbName;
                builder["Integrated Security"] = "SSPI";
                builder["Persist Security Info"] = "False";
                // trustServerCertificate=true makes the SQL Server client accept the server's
                // certificate without validating its chain, so a server with a self-signed
                // certificate can still be reached when the connection is encrypted.
                builder["trustServerCertificate"] = "true";
                conn = builder.ConnectionString;
            }
            else
            {
                // SQL authentication needs both a user name and a password. Either one being empty
                // stops the import here with its own message.
                if (migrateOldDataDto.DbUser.IsNullOrEmpty())
                    return Fail(L.Text["请输入旧系统数据库用户名"]);
                if (migrateOldDataDto.DbPwd.IsNullOrEmpty())
                    return Fail(L.Text["请输入旧系统数据库密码"]);

                var builder = new DbConnectionStringBuilder();
                builder["Data Source"] = migrateOldDataDto.DbServer;
                builder["User ID"] = migrateOldDataDto.DbUser;
                builder["Password"] = migrateOldDataDto.DbPwd;
                // Unlike the Windows-auth branch, Persist Security Info=True keeps the password
                // readable in the connection string after the connection opens.
                builder["Persist Security Info"] = "True";
                builder["Initial Catalog"] = migrateOldDataDto.DbName;
                builder["trustServerCertificate"] = "true";
                conn = builder.ConnectionString;
            }
            // ConfigId is set to the whole connection string, so each distinct set of connection
            // details gets its own SqlSugar configuration id. IsAutoCloseConnection hands the
            // connection back after each command.
            var config = new ConnectionConfig
            {
                DbType = SqlSugar.DbType.SqlServer,
                ConnectionString = conn,
                IsAutoCloseConnection = true,
                LanguageType = LanguageType.English,
                ConfigId = conn
            };
            // db is the source connection and is disposed when this using block ends. Db, with a
            // capital D, is the connection every write below goes to; mixing up the two when
            // editing a block would read from or write to the wrong database.
            using (var db = new SqlSugarScope(config))
            {
                try
                {
                    // A query on Employees serves as the connection probe, so the source must hold
                    // an Employees table for the import to start. A null table and any exception
                    // (logged with its full text) give the same localized connection failure, and
                    // nothing has been written at that point.
                    if (await db.Ado.GetDataTableAsync("SELECT * FROM Employees") == null)
                        return Fail(L.Text["旧系统数据库连接失败,请检查连接信息是否正确"]);
                }
                catch (Exception excep)
                {
                    Log.Error(excep.ToString());
                    return Fail(L.Text["旧系统数据库连接失败,请检查连接信息是否正确"]);
                }

                // This is the running total of rows returned by the source queries. It counts
                // every row handed to a loop, including rows the loop skips with continue.
                var intrecCount = 0;
                try
                {
                    // Only Db is inside the transaction; reads from db are plain queries. Later
                    // blocks read Db inside this same transaction, so they see rows inserted by
                    // earlier blocks. That is why RoomType, Building and CustomerType are migrated
                    // before RoomInfo, BillInfo and the other tables that look them up.
                    await Db.Ado.BeginTranAsync();

                    // A source without this table skips the whole block and adds nothing to the
                    // count. The same per-table test guards every block below.
                    if (db.DbMaintenance.IsAnyTable("AreaInfo", true))
                    {
                        //更新区域信息表
                        var data = await db.Ado.SqlQueryAsync<AreaInfo>("SELECT * FROM AreaInfo");
                        foreach (var oldAreaInfo in data)
                        {
                            // Each table is upserted by deleting any target row with the same
                            // natural key and then inserting the source row, so running the import
                            // again replaces rows instead of duplicating them. Here the key is
                            // AreaCode. Every row costs two commands.
                            await Db.Deleteable<AreaInfo>().Where(a => a.AreaCode == oldAreaInfo.AreaCode).ExecuteCommandAsync();

                            await Db.Insertable(oldAreaInfo).ExecuteCommandAsync();
                        };
                        // data.Count is added only after the loop finishes, so the total grows by
                        // tables that were read and written in full.
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("Building", true))
                    {
                        //更新楼宇信息表
                        var data = await db.Ado.SqlQueryAsync<Building>("SELECT * FROM Building");
                        foreach (var oldBuilding in data)
                        {
                            // Buildings are keyed by BuildingCode. RoomInfo later copies
                            // BuildingReplaceNo from these target rows, so this block must stay
                            // ahead of it.
                            await Db.Deleteable<Building>().Where(b => b.BuildingCode == oldBuilding.BuildingCode).ExecuteCommandAsync();
                            await Db.Insertable(oldBuilding).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }
                    if (db.DbMaintenance.IsAnyTable("BuildingLayer", true))
                    {
                        //更新楼层信息表
                        var data = await db.Ado.SqlQueryAsync<BuildingLayer>("SELECT * FROM BuildingLayer");
                        foreach (var oldBuildingLayer in data)
                        {
                            // Layer codes are left-padded with zeros to at least three characters
                            // before the delete, so the delete matches the padded form stored in
                            // the target. For example, "1" becomes "001", "12" becomes "012", and
                            // "1234" stays unchanged.
                            oldBuildingLayer.LayerCode = oldBuildingLayer.LayerCode.PadLeft(3, '0');
                            await Db.Deleteable<BuildingLayer>().Where(b => b.BuildingCode == oldBuildingLayer.BuildingCode && b.LayerCode == oldBuildingLayer.LayerCode).ExecuteCommandAsync();
                            await Db.Insertable(oldBuildingLayer).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("RoomType", true))
                    {
                        //更新房型信息表
                        var data = await db.Ado.SqlQueryAsync<RoomType>("SELECT *,RoomType AS UpdateUser FROM RoomType");
                        foreach (var oldRoomType in data)
                        {
                            // The query copies the source RoomType column into UpdateUser, which
                            // only carries the old type name. If the target already has a type
                            // with that name, its TypeCode and TypeName are reused; otherwise the
                            // name becomes both code and name. For example, "Suite" with no match
                            // gives TypeCode = TypeName = "Suite".
                            var typeName = oldRoomType.UpdateUser;
                            var newRoomType = await Db.Queryable<RoomType>().Where(r => r.TypeName == typeName).FirstAsync();
                            if (newRoomType is not null)
                            {
                                oldRoomType.TypeCode = newRoomType.TypeCode;
                                oldRoomType.TypeName = newRoomType.TypeName;
                            }
                            else
                            {
                                oldRoomType.TypeCode = typeName;
                                oldRoomType.TypeName = typeName;
                            }
                            // UpdateUser is cleared so the carried type name is not stored as the
                            // row's updater.
                            oldRoomType.UpdateUser = null;

                            // Deleting by the resolved TypeCode replaces a matching target type
                            // with the source row rather than adding a second row with the same
                            // code.
                            await Db.Deleteable<RoomType>().Where(b => b.TypeCode == oldRoomType.TypeCode).ExecuteCommandAsync();
                            await Db.Insertable(oldRoomType).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("CustomerType", true))
                    {
                        //更新客人类型表
                        var data = await db.Ado.SqlQueryAsync<CustomerType>("SELECT TypeName, Enabled,CalcPriceType,StartTime AS CreateTime,EndTime AS UpdateTime,Remark FROM CustomerType");
                        // The select renames StartTime and EndTime to CreateTime and UpdateTime,
                        // which carry the raw values. ToTime below converts them back into
                        // StartTime and EndTime, and the carriers are nulled so they are not
                        // written as audit times. A null source time stays null through the ?.
                        // operator.
                        foreach (var oldCustomerType in data)
                        {
                            // TypeName doubles as TypeCode, and every imported type is enabled
                            // whatever the source Enabled column held.
                            oldCustomerType.TypeCode = oldCustomerType.TypeName;
                            oldCustomerType.Enabled = true;
                            oldCustomerType.StartTime = oldCustomerType.CreateTime?.ToTime();
                            oldCustomerType.CreateTime = null;
                            oldCustomerType.EndTime = oldCustomerType.UpdateTime?.ToTime();
                            oldCustomerType.UpdateTime = null;

                            // Built-in types are skipped after reshaping, so the target keeps its
                            // own copy of them. The skipped rows are still included in data.Count
                            // below.
                            if (oldCustomerType.IsBuildInType())
                                continue;

                            await Db.Deleteable<CustomerType>().Where(b => b.TypeName == oldCustomerType.TypeName).ExecuteCommandAsync();
                            await Db.Insertable(oldCustomerType).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    // RoomInfo needs the RoomType, Building and CustomerType rows already written
                    // above. They are loaded from Db into memory once, before the loop, and
                    // searched per room instead of being queried for each row.
                    if (db.DbMaintenance.IsAnyTable("RoomInfo", true))
                    {
                        //获取新系统数据
                        var newRoomTypes = await Db.Queryable<RoomType>().ToListAsync();
                        var buildings = await Db.Queryable<Building>().ToListAsync();
                        var newCustomerTypes = await Db.Queryable<CustomerType>().ToListAsync();

                        //更新房间信息表
                        var data = await db.Ado.SqlQueryAsync<RoomInfo>("SELECT *,RoomType AS UpdateUser FROM RoomInfo ORDER BY BuildingCode,LayerCode,RoomCode,SubRoomCode");
                        foreach (var oldRoomInfo in data)
                        {
                            //兼容子房间号"000"
                            if (oldRoomInfo.SubRoomCode == "000")
                                oldRoomInfo.SubRoomCode = "";

                            // The room's old type name arrives through UpdateUser and is matched
                            // by TypeName against the target types. No match gives RoomTypeId 0.
                            var newRoomType = newRoomTypes.FirstOrDefault(r => r.TypeName == oldRoomInfo.UpdateUser);
                            oldRoomInfo.RoomTypeId = newRoomType?.Id ?? 0;
                            // After the carrier is cleared, the lock type switch below maps old
                            // values 0 through 4 to the single bits 1, 2, 4, 8 and 16, which is 1
                            // shifted left by the old value. Any other value, such as 5, is kept
                            // as is. For example, an old LockType of 3 becomes 8.
                            oldRoomInfo.UpdateUser = null;

                            //锁类型
                            oldRoomInfo.LockType = oldRoomInfo.LockType switch
                            {
                                0 => (byte)1,
                                1 => (byte)2,
                                2 => (byte)4,
                                3 => (byte)8,
                                4 => (byte)16,
                                _ => oldRoomInfo.LockType,
                            };

                            // BuildingReplaceNo comes from the target Building with the same code.
                            // If there is no such building, it becomes null.
                            var replaceNo = buildings.FirstOrDefault(b => b.BuildingCode == oldRoomInfo.BuildingCode);
                            oldRoomInfo.BuildingReplaceNo = replaceNo?.BuildingReplaceNo;

                            //checkin转customertype表typecode
                            if (oldRoomInfo.CheckInTypeCode is not null)
                            {
                                // The old CheckInTypeCode is read as a position in the target's
                                // CustomerType list, in the order ToListAsync returned it. With
                                // five types, "2" picks the third type's TypeCode, "7" is past the
                                // end and falls back to the first type, and an empty list yields
                                // null. A null code skips this step and stays null.
                                var index = oldRoomInfo.CheckInTypeCode.ToInt();
                                var customerType = newCustomerTypes.Count > index ? newCustomerTypes[index] : newCustomerTypes.FirstOrDefault();
                                oldRoomInfo.CheckInTypeCode = customerType?.TypeCode;
                            }

                            // Because && binds tighter than ||, this deletes any target room with
                            // the same RoomName, or with the same building, layer, room and
                            // sub-room codes. A target room that clashes on either the name or the
                            // full code is removed before the insert. SubRoomCode is compared
                            // after the "000" to empty conversion.
                            await Db.Deleteable<RoomInfo>().Where(b =>
                                b.RoomName == oldRoomInfo.RoomName
                                || b.BuildingCode == oldRoomInfo.BuildingCode
                                && b.LayerCode == oldRoomInfo.LayerCode
                                && b.RoomCode == oldRoomInfo.RoomCode
                                && b.SubRoomCode == oldRoomInfo.SubRoomCode
                                ).ExecuteCommandAsync();

                            await Db.Insertable(oldRoomInfo).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("Employees", true))
                    {
                        //更新操作员表
                        var data = await db.Ado.SqlQueryAsync<Employees>("SELECT * FROM Employees");
                        foreach (var oldEmployee in data)
                        {
                            // An Admin row in the source, in any letter case, is skipped so the
                            // target's Admin row is kept. A source EmpID of exactly "0" is then
                            // renamed to "Admin" and, through the delete below, replaces the
                            // target row whose EmpID matches "Admin".
                            if (oldEmployee.EmpID.Equals("Admin", StringComparison.OrdinalIgnoreCase))
                                continue;
                            //兼容员工编号"0"
                            if (oldEmployee.EmpID == "0")
                                oldEmployee.EmpID = "Admin";

                            await Db.Deleteable<Employees>().Where(b => b.EmpID == oldEmployee.EmpID).ExecuteCommandAsync();

                            await Db.Insertable(oldEmployee).ExecuteCommandAsync();
                        };
                        // Skipped Admin rows are counted too, because the whole list size is
                        // added.
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("Department", true))
                    {
                        //更新部门表
                        var data = await db.Ado.SqlQueryAsync<Department>("SELECT * FROM Department ");
                        foreach (var oldDepartment in data)
                        {
                            // Departments are keyed by DeptID alone.
                            await Db.Deleteable<Department>().Where(b => b.DeptID == oldDepartment.DeptID).ExecuteCommandAsync();
                            await Db.Insertable(oldDepartment).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("Readers", true))
                    {
                        //更新拷贝机
                        var data = await db.Ado.SqlQueryAsync<Readers>("SELECT * FROM Readers ");
                        foreach (var oldReaders in data)
                        {
                            // Readers are keyed by the pair ReaderSN and ClientSN, so the same
                            // reader under two clients yields two rows.
                            await Db.Deleteable<Readers>().Where(b => b.ReaderSN == oldReaders.ReaderSN && b.ClientSN == oldReaders.ClientSN).ExecuteCommandAsync();
                            await Db.Insertable(oldReaders).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("SysOperatorPower", true))
                    {
                        //更新操作员权限表
                        var data = await db.Ado.SqlQueryAsync<SysOperatorPower>("SELECT * FROM SysOperatorPower ");
                        foreach (var oldSysOperatorPower in data)
                        {
                            // Operator function rights are keyed by OperatorID plus FuncID, giving
                            // one row per operator and function.
                            await Db.Deleteable<SysOperatorPower>().Where(b => b.OperatorID == oldSysOperatorPower.OperatorID && b.FuncID == oldSysOperatorPower.FuncID).ExecuteCommandAsync();
                            await Db.Insertable(oldSysOperatorPower).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("SysOperatorBuildingPower", true))
                    {
                        //更新操作员楼宇权限表
                        var data = await db.Ado.SqlQueryAsync<SysOperatorBuildingPower>("SELECT * FROM SysOperatorBuildingPower ");
                        foreach (var oldSysOperatorBuildingPower in data)
                        {
                            // Building rights are keyed by OperatorID plus BuildingCode.
                            await Db.Deleteable<SysOperatorBuildingPower>().Where(b => b.OperatorID == oldSysOperatorBuildingPower.OperatorID && b.BuildingCode == oldSysOperatorBuildingPower.BuildingCode).ExecuteCommandAsync();
                            await Db.Insertable(oldSysOperatorBuildingPower).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("SysCardConsumePower", true))
                    {
                        //更新操作员消费权限表
                        var data = await db.Ado.SqlQueryAsync<SysCardConsumePower>("SELECT * FROM SysCardConsumePower ");
                        foreach (var oldSysCardConsumePower in data)
                        {
                            // Consume rights are keyed by OperatorID plus TypeCode.
                            await Db.Deleteable<SysCardConsumePower>().Where(b => b.OperatorID == oldSysCardConsumePower.OperatorID && b.TypeCode == oldSysCardConsumePower.TypeCode).ExecuteCommandAsync();
                            await Db.Insertable(oldSysCardConsumePower).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("FidelioClients", true))
                    {
                        //更新Fidelio客户端表
                        var data = await db.Ado.SqlQueryAsync<FidelioClients>("SELECT * FROM FidelioClients ");
                        foreach (var oldFidelioClient in data)
                        {
                            // Fidelio clients are keyed by their Ip and Port pair.
                            await Db.Deleteable<FidelioClients>().Where(b => b.Ip == oldFidelioClient.Ip && b.Port == oldFidelioClient.Port).ExecuteCommandAsync();
                            await Db.Insertable(oldFidelioClient).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("FidelioKeyCoders", true))
                    {
                        //更新Fidelio制卡机表
                        var data = await db.Ado.SqlQueryAsync<FidelioKeyCoders>("SELECT * FROM FidelioKeyCoders ");
                        foreach (var oldFidelioKeyCoder in data)
                        {
                            // Key coders use the same Ip plus Port key as the client table.
                            await Db.Deleteable<FidelioKeyCoders>().Where(b => b.Ip == oldFidelioKeyCoder.Ip && b.Port == oldFidelioKeyCoder.Port).ExecuteCommandAsync();
                            await Db.Insertable(oldFidelioKeyCoder).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("OpenLockRecord", true))
                    {
                        //更新开锁记录表
                        var data = await db.Ado.SqlQueryAsync<OpenLockRecord>("SELECT * FROM OpenLockRecord ");
                        foreach (var oldOpenLockRecord in data)
                        {
                            // Open-lock records are keyed by AutoCode.
                            await Db.Deleteable<OpenLockRecord>().Where(b => b.AutoCode == oldOpenLockRecord.AutoCode).ExecuteCommandAsync();
                            await Db.Insertable(oldOpenLockRecord).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("SysVarDefine", true))
                    {
                        //更新系统参数定义表
                        var data = await db.Ado.SqlQueryAsync<SysVarDefine>("SELECT * FROM SysVarDefine ORDER BY GroupID,VarName");
                        foreach (var oldSysVarDefine in data)
                        {
                            // ORDER BY GroupID,VarName fixes the order in which rows reach the
                            // delete-then-insert, and that order decides which row is kept when
                            // several source rows map to one target key. Key() is evaluated before
                            // any rename. Rows whose key is one of the two AuthorKey entries are
                            // renamed to AuthorKey, and their value is encrypted with
                            // DESEncryption using the string "SysVarDefine" as key.
                            var key = oldSysVarDefine.Key();
                            if (key == "System_AuthorKey4" || key == "System_AuthorKey5")
                            {
                                oldSysVarDefine.VarName = "AuthorKey";
                                oldSysVarDefine.VarValue = DESEncryption.Encrypt(oldSysVarDefine.VarValue, "SysVarDefine", false);
                            }

                            // Names starting with CompanyName_ or SoftWareName_ (in any case)
                            // collapse to the plain name. When several such rows share a GroupID,
                            // each insert is deleted by the next, so the last one in ORDER BY
                            // order is kept. The same applies to the two AuthorKey rows if they
                            // share a group.
                            if (oldSysVarDefine.VarName.StartsWith("CompanyName_", StringComparison.OrdinalIgnoreCase))
                                oldSysVarDefine.VarName = "CompanyName";

                            if (oldSysVarDefine.VarName.StartsWith("SoftWareName_", StringComparison.OrdinalIgnoreCase))
                                oldSysVarDefine.VarName = "SoftWareName";

                            // Key() is called again after the renames, and the net-lock setting is
                            // forced to true.ToString(), which is "True", whatever the source
                            // held.
                            if (oldSysVarDefine.Key() == "System_EnableNetLock")
                                oldSysVarDefine.VarValue = true.ToString();

                            // GroupID plus VarName is the target key, and it uses the VarName as
                            // renamed above.
                            await Db.Deleteable<SysVarDefine>().Where(b => b.GroupID == oldSysVarDefine.GroupID && b.VarName == oldSysVarDefine.VarName).ExecuteCommandAsync();
                            await Db.Insertable(oldSysVarDefine).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("LastBillNo", true))
                    {
                        //更新单据号连续码表
                        var data = await db.Ado.SqlQueryAsync<LastBillNo>("SELECT * FROM LastBillNo ");
                        foreach (var oldLastBillNo in data)
                        {
                            // Bill-number counters are keyed by Header plus IDDate.
                            await Db.Deleteable<LastBillNo>().Where(b => b.Header == oldLastBillNo.Header && b.IDDate == oldLastBillNo.IDDate).ExecuteCommandAsync();
                            await Db.Insertable(oldLastBillNo).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    // Bills are read in BillNo order and mapped against the target's customer and
                    // paper types, loaded once here. The CustomerType block above has already
                    // written the imported types into Db, so they are part of this list.
                    if (db.DbMaintenance.IsAnyTable("BillInfo", true))
                    {
                        //获取新系统数据
                        var newCustomerTypes = await Db.Queryable<CustomerType>().ToListAsync();
                        var newPaperTypes = await Db.Queryable<PaperType>().ToListAsync();

                        //更新登记客人单表
                        var data = await db.Ado.SqlQueryAsync<BillInfo>("SELECT * FROM BillInfo ORDER BY BillNo");
                        foreach (var oldBillInfo in data)
                        {
                            // Every bill's CheckInTypeCode goes through the same position rule as
                            // RoomInfo: an in-range number picks that entry's TypeCode, a number
                            // past the end takes the first customer type, and an empty list gives
                            // null.
                            var index = oldBillInfo.CheckInTypeCode.ToInt();
                            var customerType = newCustomerTypes.Count > index ? newCustomerTypes[index] : newCustomerTypes.FirstOrDefault();
                            oldBillInfo.CheckInTypeCode = customerType?.TypeCode;

                            // IDType keeps its value only when a target PaperType has that
                            // TypeCode. Otherwise the first paper type's code is used, or null
                            // when the target has none. For example, an old "9" with target types
                            // "1" and "2" becomes "1".
                            var peper = newPaperTypes.FirstOrDefault(b => b.TypeCode == oldBillInfo.IDType);
                            oldBillInfo.IDType = peper?.TypeCode ?? newPaperTypes.FirstOrDefault()?.TypeCode;

                            // BillNo alone identifies a bill.
                            await Db.Deleteable<BillInfo>().Where(b => b.BillNo == oldBillInfo.BillNo).ExecuteCommandAsync();

                            await Db.Insertable(oldBillInfo).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    // Bill rooms only need the target room types, to turn the old type name
                    // carried in UpdateUser into RoomTypeId the same way RoomInfo does.
                    if (db.DbMaintenance.IsAnyTable("BillRooms", true))
                    {
                        //获取新系统数据
                        var newRoomTypes = await Db.Queryable<RoomType>().ToListAsync();

                        //更新登记客人房间明细表
                        var data = await db.Ado.SqlQueryAsync<BillRooms>("SELECT *,RoomType AS UpdateUser FROM BillRooms ORDER BY BillNo");
                        foreach (var oldBillRoom in data)
                        {
                            //兼容子房间号"000"
                            if (oldBillRoom.SubRoomCode == "000")
                                oldBillRoom.SubRoomCode = "";

                            // A type name with no match gives RoomTypeId 0.
                            var newRoomType = newRoomTypes.FirstOrDefault(r => r.TypeName == oldBillRoom.UpdateUser);
                            oldBillRoom.RoomTypeId = newRoomType?.Id ?? 0;
                            oldBillRoom.UpdateUser = null;

                            // CheckInTypeCode is not carried over on bill rooms; it is always
                            // written as null.
                            oldBillRoom.CheckInTypeCode = null;

                            // The key is the bill number together with the full room code, so one
                            // bill can hold several rooms and the same room can appear on many
                            // bills. SubRoomCode is compared after the "000" to empty conversion.
                            await Db.Deleteable<BillRooms>().Where(b =>
                                b.BillNo == oldBillRoom.BillNo
                                && b.BuildingCode == oldBillRoom.BuildingCode
                                && b.LayerCode == oldBillRoom.LayerCode
                                && b.RoomCode == oldBillRoom.RoomCode
                                && b.SubRoomCode == oldBillRoom.SubRoomCode
                                ).ExecuteCommandAsync();

                            await Db.Insertable(oldBillRoom).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    // Batch card rows need only paper types. Their IDType uses the same
                    // match-or-first-type fallback as BillInfo for every row, so an empty IDType
                    // also becomes the first paper type's code unless a type has an empty code.
                    if (db.DbMaintenance.IsAnyTable("RoomCardCodeList", true))
                    {
                        //获取新系统数据
                        var newPaperTypes = await Db.Queryable<PaperType>().ToListAsync();

                        //更新批量制卡表
                        var data = await db.Ado.SqlQueryAsync<RoomCardCodeList>("SELECT * FROM RoomCardCodeList");
                        foreach (var oldRoomCardCodeList in data)
                        {
                            //兼容子房间号"000"
                            if (oldRoomCardCodeList.SubRoomCode == "000")
                                oldRoomCardCodeList.SubRoomCode = "";

                            var peper = newPaperTypes.FirstOrDefault(b => b.TypeCode == oldRoomCardCodeList.IDType);
                            oldRoomCardCodeList.IDType = peper?.TypeCode ?? newPaperTypes.FirstOrDefault()?.TypeCode;

                            // A card row is identified by its four room codes plus CardCode.
                            await Db.Deleteable<RoomCardCodeList>().Where(b =>
                                b.BuildingCode == oldRoomCardCodeList.BuildingCode
                                && b.LayerCode == oldRoomCardCodeList.LayerCode
                                && b.RoomCode == oldRoomCardCodeList.RoomCode
                                && b.SubRoomCode == oldRoomCardCodeList.SubRoomCode
                                && b.CardCode == oldRoomCardCodeList.CardCode
                                ).ExecuteCommandAsync();

                            await Db.Insertable(oldRoomCardCodeList).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    // Card records are read in AutoCode order and use the target customer and
                    // paper types loaded once before the loop.
                    if (db.DbMaintenance.IsAnyTable("MakeCardRecord", true))
                    {
                        //获取新系统数据
                        var newCustomerTypes = await Db.Queryable<CustomerType>().ToListAsync();
                        var newPaperTypes = await Db.Queryable<PaperType>().ToListAsync();

                        //更新制卡记录表
                        var data = await db.Ado.SqlQueryAsync<MakeCardRecord>("SELECT * FROM MakeCardRecord ORDER BY AutoCode");
                        foreach (var oldMakeCardRecord in data)
                        {
                            // CheckInTypeCode is converted by position only when it is present, so
                            // a record without one keeps null.
                            if (oldMakeCardRecord.CheckInTypeCode is not null)
                            {
                                var index = oldMakeCardRecord.CheckInTypeCode.ToInt();
                                var customerType = newCustomerTypes.Count > index ? newCustomerTypes[index] : newCustomerTypes.FirstOrDefault();
                                oldMakeCardRecord.CheckInTypeCode = customerType?.TypeCode;
                            }

                            // IDType is remapped only when it is non-empty, so a blank value stays
                            // as is instead of taking the first paper type's code.
                            if (oldMakeCardRecord.IDType.IsNotEmptyOrNull())
                            {
                                var peper = newPaperTypes.FirstOrDefault(b => b.TypeCode == oldMakeCardRecord.IDType);
                                oldMakeCardRecord.IDType = peper?.TypeCode ?? newPaperTypes.FirstOrDefault()?.TypeCode;
                            }
                            //兼容子房间号"000"
                            if (oldMakeCardRecord.SubRoomCode == "000")
                                oldMakeCardRecord.SubRoomCode = "";

                            // AutoCode alone keys a card record.
                            await Db.Deleteable<MakeCardRecord>().Where(b => b.AutoCode == oldMakeCardRecord.AutoCode).ExecuteCommandAsync();
                            await Db.Insertable(oldMakeCardRecord).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("CardState", true))
                    {
                        //更新卡状态表
                        var data = await db.Ado.SqlQueryAsync<CardState>("SELECT * FROM CardState");
                        foreach (var oldCardState in data)
                        {
                            // Card states are keyed by CardCode.
                            await Db.Deleteable<CardState>().Where(b => b.CardCode == oldCardState.CardCode).ExecuteCommandAsync();
                            await Db.Insertable(oldCardState).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("CardConsumeType", true))
                    {
                        //更新卡消费类型表
                        var data = await db.Ado.SqlQueryAsync<CardConsumeType>("SELECT TypeCode,ConsumeName,Enabled,DefaultAmount,StartTime AS CreateTime,EndTime AS UpdateTime,CardInvalidAtTimeToday FROM CardConsumeType");
                        foreach (var oldCardConsumeType in data)
                        {
                            // DefaultAmount is reinterpreted. -1 becomes 0 with CountByCheckInDay
                            // false, 0 becomes null with CountByCheckInDay true, and any other
                            // amount, such as 30, is kept with CountByCheckInDay false. A null
                            // amount matches neither test and lands in the last branch.
                            if (oldCardConsumeType.DefaultAmount == -1)
                            {
                                oldCardConsumeType.DefaultAmount = 0;
                                oldCardConsumeType.CountByCheckInDay = false;
                            }
                            else if (oldCardConsumeType.DefaultAmount == 0)
                            {
                                oldCardConsumeType.DefaultAmount = null;
                                oldCardConsumeType.CountByCheckInDay = true;
                            }
                            else
                                oldCardConsumeType.CountByCheckInDay = false;
                            // The select aliased StartTime and EndTime as CreateTime and
                            // UpdateTime. They are converted back through ToTime, and the carriers
                            // are cleared, as for customer types.
                            oldCardConsumeType.StartTime = oldCardConsumeType.CreateTime?.ToTime();
                            oldCardConsumeType.CreateTime = null;
                            oldCardConsumeType.EndTime = oldCardConsumeType.UpdateTime?.ToTime();
                            oldCardConsumeType.UpdateTime = null;

                            // Consume types are keyed by TypeCode.
                            await Db.Deleteable<CardConsumeType>().Where(b => b.TypeCode == oldCardConsumeType.TypeCode).ExecuteCommandAsync();
                            await Db.Insertable(oldCardConsumeType).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("CardConsumeOrders", true))
                    {
                        //更新卡消费订单表
                        var data = await db.Ado.SqlQueryAsync<CardConsumeOrders>("SELECT * FROM CardConsumeOrders");
                        foreach (var oldCardConsumeOrder in data)
                        {
                            // Orders are keyed by AutoCode plus TypeCode.
                            await Db.Deleteable<CardConsumeOrders>().Where(b => b.AutoCode == oldCardConsumeOrder.AutoCode && b.TypeCode == oldCardConsumeOrder.TypeCode).ExecuteCommandAsync();
                            await Db.Insertable(oldCardConsumeOrder).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("CardConsumeRecords", true))
                    {
                        //更新卡消费记录表
                        var data = await db.Ado.SqlQueryAsync<CardConsumeRecords>("SELECT * FROM CardConsumeRecords");
                        foreach (var oldCardConsumeRecord in data)
                        {
                            // Records are keyed by AutoCode, TypeCode and SeqNo together.
                            await Db.Deleteable<CardConsumeRecords>().Where(b => b.AutoCode == oldCardConsumeRecord.AutoCode && b.TypeCode == oldCardConsumeRecord.TypeCode && b.SeqNo == oldCardConsumeRecord.SeqNo).ExecuteCommandAsync();
                            await Db.Insertable(oldCardConsumeRecord).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    // These rows are built by aggregating the source MakeCardRecord table, not by
                    // copying a table. Each CardTypeCode other than 19 gets one row holding its
                    // highest non-null ReplaceNo. For example, source records of type 3 with
                    // ReplaceNo 1, 4 and 2 give the single row (3, 4).
                    if (Db.DbMaintenance.IsAnyTable("KeyCardReplaceNo", true))
                    {
                        //更新普通卡替换序号表
                        var data = await db.Ado.SqlQueryAsync<KeyCardReplaceNo>(@"SELECT CardTypeCode,MAX(ReplaceNo) AS ReplaceNo FROM MakeCardRecord WHERE CardTypeCode<>19 AND ReplaceNo IS NOT NULL GROUP BY CardTypeCode ORDER BY CardTypeCode");
                        foreach (var oldKeyCardReplaceNo in data)
                        {

                            // The delete includes ReplaceNo in its key, so it removes only a
                            // target row that already has this exact type and number.
                            await Db.Deleteable<KeyCardReplaceNo>().Where(b => b.CardTypeCode == oldKeyCardReplaceNo.CardTypeCode && b.ReplaceNo == oldKeyCardReplaceNo.ReplaceNo).ExecuteCommandAsync();
                            await Db.Insertable(oldKeyCardReplaceNo).ExecuteCommandAsync();
                        };
                        // Both passes add their grouped row counts, not the number of card records
                        // those rows were built from.
                        intrecCount += data.Count;

                        //更新梯控卡替换序号
                        data = await db.Ado.SqlQueryAsync<KeyCardReplaceNo>(@"SELECT CardTypeCode,RoomName AS UpdateUser,MAX(ReplaceNo) AS ReplaceNo FROM MakeCardRecord WHERE CardTypeCode=19 AND ReplaceNo IS NOT NULL GROUP BY CardTypeCode,RoomName ORDER BY CardTypeCode");
                        // Type 19 is grouped by room as well. The source RoomName is carried in
                        // UpdateUser and looked up in the target RoomInfo, which already holds the
                        // rooms written earlier in this transaction. A room name with no target
                        // room leaves RoomInfoId null.
                        foreach (var oldKeyCardReplaceNo in data)
                        {
                            var newRoomInfo = await Db.Queryable<RoomInfo>().Where(r => r.RoomName == oldKeyCardReplaceNo.UpdateUser).FirstAsync();
                            oldKeyCardReplaceNo.RoomInfoId = newRoomInfo?.Id;
                            oldKeyCardReplaceNo.UpdateUser = null;

                            // Card type, room id and number together form the key for these
                            // per-room rows.
                            await Db.Deleteable<KeyCardReplaceNo>().Where(b => b.CardTypeCode == oldKeyCardReplaceNo.CardTypeCode && b.RoomInfoId == oldKeyCardReplaceNo.RoomInfoId && b.ReplaceNo == oldKeyCardReplaceNo.ReplaceNo).ExecuteCommandAsync();
                            await Db.Insertable(oldKeyCardReplaceNo).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;

                    }

                    // The commit happens only after every block has run, so an exception from any
                    // single row undoes all target changes through the catch below. Clients
                    // connected to the SignalR hub receive OnDatabasesRestored after the commit,
                    // still inside the try.
                    await Db.Ado.CommitTranAsync();

                    //通知客户端数据库已恢复
                    await _hubContext.Clients.All.SendAsync("OnDatabasesRestored");
                }
                catch (Exception)
                {
                    // Rollback discards every delete and insert from all blocks. throw then passes
                    // the original exception, with its stack, to the caller instead of returning a
                    // Fail result.
                    await Db.Ado.RollbackTranAsync();
                    throw;
                }

                // Close runs only on the success path; the using block disposes the source scope
                // on every path.
                db.Close();

                // The localized message receives intrecCount as its {0} argument, and the result
                // carries no data.
                return Success(null, L.Text["旧系统数据库已导入成功\r\n累计已导入{0}条记录\r\n需要重启系统才能正常使用", intrecCount]);
            }
        }
        else
        {
            // Access needs a file path that exists on the machine running this code and a
            // non-empty database password. Each missing item returns its own localized Fail.
            if (migrateOldDataDto.AccessDbFile.IsNullOrEmpty())
                return Fail(L.Text["请选择旧系统Access数据库文件"]);
            if (!File.Exists(migrateOldDataDto.AccessDbFile))
                return Fail(L.Text["Access数据库文件不存在"]);
            if (migrateOldDataDto.DbPwd.IsNullOrEmpty())
                return Fail(L.Text["请输入旧系统Access数据库密码"]);

            // The connection string names the Jet 4.0 OLE DB provider. The database password goes
            // under the Jet OLEDB:Database Password key, and no user name is used.
            var accessBuilder = new DbConnectionStringBuilder();
            accessBuilder["Provider"] = "Microsoft.Jet.OLEDB.4.0";
            accessBuilder["Data Source"] = migrateOldDataDto.AccessDbFile;
            accessBuilder["Persist Security Info"] = "False";
            accessBuilder["Jet OLEDB:Database Password"] = migrateOldDataDto.DbPwd;
            var conn = accessBuilder.ConnectionString;

            // The configuration is the same as on the SQL Server path except for DbType.Access,
            // and the connection string again doubles as ConfigId.
            var config = new ConnectionConfig
            {
                DbType = SqlSugar.DbType.Access,
                ConnectionString = conn,
                IsAutoCloseConnection = true,
                LanguageType = LanguageType.English,
                ConfigId = conn
            };
            // From here the Access path runs the same table sequence into Db; only the source
            // dialect differs.
            using (var db = new SqlSugarScope(config))
            {
                try
                {
                    // A failed probe returns before any transaction has started, so Db is
                    // untouched.
                    if (await db.Ado.GetDataTableAsync("SELECT * FROM Employees") == null)
                        return Fail(L.Text["旧系统数据库连接失败,请检查连接信息是否正确"]);
                }
                catch (Exception excep)
                {
                    Log.Error(excep.ToString());
                    return Fail(L.Text["旧系统数据库连接失败,请检查连接信息是否正确"]);
                }

                var intrecCount = 0;
                try
                {
                    // Only the target connection Db carries the transaction; reads from the Access
                    // file run outside it.
                    await Db.Ado.BeginTranAsync();

                    if (db.DbMaintenance.IsAnyTable("AreaInfo", true))
                    {
                        //更新区域信息表
                        var data = await db.Ado.SqlQueryAsync<AreaInfo>("SELECT * FROM AreaInfo");
                        foreach (var oldAreaInfo in data)
                        {
                            // AreaCode again serves as the upsert key.
                            await Db.Deleteable<AreaInfo>().Where(a => a.AreaCode == oldAreaInfo.AreaCode).ExecuteCommandAsync();

                            await Db.Insertable(oldAreaInfo).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("Building", true))
                    {
                        //更新楼宇信息表
                        var data = await db.Ado.SqlQueryAsync<Building>("SELECT * FROM Building");
                        foreach (var oldBuilding in data)
                        {
                            await Db.Deleteable<Building>().Where(b => b.BuildingCode == oldBuilding.BuildingCode).ExecuteCommandAsync();
                            await Db.Insertable(oldBuilding).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }
                    if (db.DbMaintenance.IsAnyTable("BuildingLayer", true))
                    {
                        //更新楼层信息表
                        var data = await db.Ado.SqlQueryAsync<BuildingLayer>("SELECT * FROM BuildingLayer");
                        foreach (var oldBuildingLayer in data)
                        {
                            // Layer codes are padded to three digits here too, so "5" becomes
                            // "005" before the delete and insert.
                            oldBuildingLayer.LayerCode = oldBuildingLayer.LayerCode.PadLeft(3, '0');
                            await Db.Deleteable<BuildingLayer>().Where(b => b.BuildingCode == oldBuildingLayer.BuildingCode && b.LayerCode == oldBuildingLayer.LayerCode).ExecuteCommandAsync();
                            await Db.Insertable(oldBuildingLayer).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("RoomType", true))
                    {
                        //更新房型信息表
                        var data = await db.Ado.SqlQueryAsync<RoomType>("SELECT *,RoomType AS UpdateUser FROM RoomType");
                        foreach (var oldRoomType in data)
                        {
                            // The old type name arrives in UpdateUser from the aliased RoomType
                            // column and sets TypeCode and TypeName through a lookup by name in
                            // Db.
                            var typeName = oldRoomType.UpdateUser;
                            var newRoomType = await Db.Queryable<RoomType>().Where(r => r.TypeName == typeName).FirstAsync();
                            if (newRoomType is not null)
                            {
                                oldRoomType.TypeCode = newRoomType.TypeCode;
                                oldRoomType.TypeName = newRoomType.TypeName;
                            }
                            else
                            {
                                oldRoomType.TypeCode = typeName;
                                oldRoomType.TypeName = typeName;
                            }
                            oldRoomType.UpdateUser = null;

                            await Db.Deleteable<RoomType>().Where(b => b.TypeCode == oldRoomType.TypeCode).ExecuteCommandAsync();
                            await Db.Insertable(oldRoomType).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("CustomerType", true))
                    {
                        //更新客人类型表
                        var data = await db.Ado.SqlQueryAsync<CustomerType>("SELECT TypeName, Enabled,CalcPriceType,StartTime AS CreateTime,EndTime AS UpdateTime,Remark FROM CustomerType");
                        foreach (var oldCustomerType in data)
                        {
                            // Code equals name, Enabled is forced on, and the aliased time columns
                            // are converted into StartTime and EndTime before the built-in check.
                            oldCustomerType.TypeCode = oldCustomerType.TypeName;
                            oldCustomerType.Enabled = true;
                            oldCustomerType.StartTime = oldCustomerType.CreateTime?.ToTime();
                            oldCustomerType.CreateTime = null;
                            oldCustomerType.EndTime = oldCustomerType.UpdateTime?.ToTime();
                            oldCustomerType.UpdateTime = null;

                            // Built-in customer types are left as they are in the target but are
                            // still counted.
                            if (oldCustomerType.IsBuildInType())
                                continue;

                            await Db.Deleteable<CustomerType>().Where(b => b.TypeName == oldCustomerType.TypeName).ExecuteCommandAsync();
                            await Db.Insertable(oldCustomerType).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("RoomInfo", true))
                    {
                        //获取新系统数据
                        var newRoomTypes = await Db.Queryable<RoomType>().ToListAsync();
                        var buildings = await Db.Queryable<Building>().ToListAsync();
                        var newCustomerTypes = await Db.Queryable<CustomerType>().ToListAsync();

                        //更新房间信息表
                        var data = await db.Ado.SqlQueryAsync<RoomInfo>("SELECT *,RoomType AS UpdateUser FROM RoomInfo ORDER BY BuildingCode,LayerCode,RoomCode,SubRoomCode");
                        foreach (var oldRoomInfo in data)
                        {
                            //兼容子房间号"000"
                            if (oldRoomInfo.SubRoomCode == "000")
                                oldRoomInfo.SubRoomCode = "";

                            // A missing type name gives RoomTypeId 0. The lock type switch then
                            // turns old 0 to 4 into 1, 2, 4, 8 and 16; for example, 4 becomes 16.
                            var newRoomType = newRoomTypes.FirstOrDefault(r => r.TypeName == oldRoomInfo.UpdateUser);
                            oldRoomInfo.RoomTypeId = newRoomType?.Id ?? 0;
                            oldRoomInfo.UpdateUser = null;

                            //锁类型
                            oldRoomInfo.LockType = oldRoomInfo.LockType switch
                            {
                                0 => (byte)1,
                                1 => (byte)2,
                                2 => (byte)4,
                                3 => (byte)8,
                                4 => (byte)16,
                                _ => oldRoomInfo.LockType,
                            };

                            var replaceNo = buildings.FirstOrDefault(b => b.BuildingCode == oldRoomInfo.BuildingCode);
                            oldRoomInfo.BuildingReplaceNo = replaceNo?.BuildingReplaceNo;

                            //checkin转customertype表typecode
                            if (oldRoomInfo.CheckInTypeCode is not null)
                            {
                                // This is a position lookup into the target customer types; an
                                // index past the end falls back to the first type.
                                var index = oldRoomInfo.CheckInTypeCode.ToInt();
                                var customerType = newCustomerTypes.Count > index ? newCustomerTypes[index] : newCustomerTypes.FirstOrDefault();
                                oldRoomInfo.CheckInTypeCode = customerType?.TypeCode;
                            }

                            // The delete matches on RoomName or on the full four-part room code,
                            // with the same && over || grouping as the SQL Server path.
                            await Db.Deleteable<RoomInfo>().Where(b =>
                                b.RoomName == oldRoomInfo.RoomName
                                || b.BuildingCode == oldRoomInfo.BuildingCode
                                && b.LayerCode == oldRoomInfo.LayerCode
                                && b.RoomCode == oldRoomInfo.RoomCode
                                && b.SubRoomCode == oldRoomInfo.SubRoomCode
                                ).ExecuteCommandAsync();

                            await Db.Insertable(oldRoomInfo).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("Employees", true))
                    {
                        //更新操作员表
                        var data = await db.Ado.SqlQueryAsync<Employees>("SELECT * FROM Employees");
                        foreach (var oldEmployee in data)
                        {
                            // Admin rows from the Access file are skipped in any case. "0" is
                            // renamed to Admin and replaces the target's Admin row.
                            if (oldEmployee.EmpID.Equals("Admin", StringComparison.OrdinalIgnoreCase))
                                continue;
                            //兼容员工编号"0"
                            if (oldEmployee.EmpID == "0")
                                oldEmployee.EmpID = "Admin";

                            await Db.Deleteable<Employees>().Where(b => b.EmpID == oldEmployee.EmpID).ExecuteCommandAsync();

                            await Db.Insertable(oldEmployee).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("Department", true))
                    {
                        //更新部门表
                        var data = await db.Ado.SqlQueryAsync<Department>("SELECT * FROM Department ");
                        foreach (var oldDepartment in data)
                        {
                            await Db.Deleteable<Department>().Where(b => b.DeptID == oldDepartment.DeptID).ExecuteCommandAsync();
                            await Db.Insertable(oldDepartment).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("Readers", true))
                    {
                        //更新拷贝机
                        var data = await db.Ado.SqlQueryAsync<Readers>("SELECT * FROM Readers ");
                        foreach (var oldReaders in data)
                        {
                            // ReaderSN together with ClientSN is the key.
                            await Db.Deleteable<Readers>().Where(b => b.ReaderSN == oldReaders.ReaderSN && b.ClientSN == oldReaders.ClientSN).ExecuteCommandAsync();
                            await Db.Insertable(oldReaders).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("SysOperatorPower", true))
                    {
                        //更新操作员权限表
                        var data = await db.Ado.SqlQueryAsync<SysOperatorPower>("SELECT * FROM SysOperatorPower ");
                        foreach (var oldSysOperatorPower in data)
                        {
                            await Db.Deleteable<SysOperatorPower>().Where(b => b.OperatorID == oldSysOperatorPower.OperatorID && b.FuncID == oldSysOperatorPower.FuncID).ExecuteCommandAsync();
                            await Db.Insertable(oldSysOperatorPower).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("SysOperatorBuildingPower", true))
                    {
                        //更新操作员楼宇权限表
                        var data = await db.Ado.SqlQueryAsync<SysOperatorBuildingPower>("SELECT * FROM SysOperatorBuildingPower ");
                        foreach (var oldSysOperatorBuildingPower in data)
                        {
                            await Db.Deleteable<SysOperatorBuildingPower>().Where(b => b.OperatorID == oldSysOperatorBuildingPower.OperatorID && b.BuildingCode == oldSysOperatorBuildingPower.BuildingCode).ExecuteCommandAsync();
                            await Db.Insertable(oldSysOperatorBuildingPower).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("SysCardConsumePower", true))
                    {
                        //更新操作员消费权限表
                        var data = await db.Ado.SqlQueryAsync<SysCardConsumePower>("SELECT * FROM SysCardConsumePower ");
                        foreach (var oldSysCardConsumePower in data)
                        {
                            await Db.Deleteable<SysCardConsumePower>().Where(b => b.OperatorID == oldSysCardConsumePower.OperatorID && b.TypeCode == oldSysCardConsumePower.TypeCode).ExecuteCommandAsync();
                            await Db.Insertable(oldSysCardConsumePower).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("FidelioClients", true))
                    {
                        //更新Fidelio客户端表
                        var data = await db.Ado.SqlQueryAsync<FidelioClients>("SELECT * FROM FidelioClients ");
                        foreach (var oldFidelioClient in data)
                        {
                            await Db.Deleteable<FidelioClients>().Where(b => b.Ip == oldFidelioClient.Ip && b.Port == oldFidelioClient.Port).ExecuteCommandAsync();
                            await Db.Insertable(oldFidelioClient).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("FidelioKeyCoders", true))
                    {
                        //更新Fidelio制卡机表
                        var data = await db.Ado.SqlQueryAsync<FidelioKeyCoders>("SELECT * FROM FidelioKeyCoders ");
                        foreach (var oldFidelioKeyCoder in data)
                        {
                            await Db.Deleteable<FidelioKeyCoders>().Where(b => b.Ip == oldFidelioKeyCoder.Ip && b.Port == oldFidelioKeyCoder.Port).ExecuteCommandAsync();
                            await Db.Insertable(oldFidelioKeyCoder).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("OpenLockRecord", true))
                    {
                        //更新开锁记录表
                        var data = await db.Ado.SqlQueryAsync<OpenLockRecord>("SELECT * FROM OpenLockRecord ");
                        foreach (var oldOpenLockRecord in data)
                        {
                            await Db.Deleteable<OpenLockRecord>().Where(b => b.AutoCode == oldOpenLockRecord.AutoCode).ExecuteCommandAsync();
                            await Db.Insertable(oldOpenLockRecord).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("SysVarDefine", true))
                    {
                        //更新系统参数定义表
                        var data = await db.Ado.SqlQueryAsync<SysVarDefine>("SELECT * FROM SysVarDefine ORDER BY GroupID,VarName");
                        foreach (var oldSysVarDefine in data)
                        {
                            // AuthorKey rows are renamed and DES-encrypted before the name-prefix
                            // checks, so the new name is the one used in the delete key.
                            var key = oldSysVarDefine.Key();
                            if (key == "System_AuthorKey4" || key == "System_AuthorKey5")
                            {
                                oldSysVarDefine.VarName = "AuthorKey";
                                oldSysVarDefine.VarValue = DESEncryption.Encrypt(oldSysVarDefine.VarValue, "SysVarDefine", false);
                            }

                            if (oldSysVarDefine.VarName.StartsWith("CompanyName_", StringComparison.OrdinalIgnoreCase))
                                oldSysVarDefine.VarName = "CompanyName";

                            if (oldSysVarDefine.VarName.StartsWith("SoftWareName_", StringComparison.OrdinalIgnoreCase))
                                oldSysVarDefine.VarName = "SoftWareName";

                            // The net-lock value is forced to "True" using the key computed after
                            // the renames.
                            if (oldSysVarDefine.Key() == "System_EnableNetLock")
                                oldSysVarDefine.VarValue = true.ToString();

                            await Db.Deleteable<SysVarDefine>().Where(b => b.GroupID == oldSysVarDefine.GroupID && b.VarName == oldSysVarDefine.VarName).ExecuteCommandAsync();
                            await Db.Insertable(oldSysVarDefine).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("LastBillNo", true))
                    {
                        //更新单据号连续码表
                        var data = await db.Ado.SqlQueryAsync<LastBillNo>("SELECT * FROM LastBillNo ");
                        foreach (var oldLastBillNo in data)
                        {
                            await Db.Deleteable<LastBillNo>().Where(b => b.Header == oldLastBillNo.Header && b.IDDate == oldLastBillNo.IDDate).ExecuteCommandAsync();
                            await Db.Insertable(oldLastBillNo).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("BillInfo", true))
                    {
                        //获取新系统数据
                        var newCustomerTypes = await Db.Queryable<CustomerType>().ToListAsync();
                        var newPaperTypes = await Db.Queryable<PaperType>().ToListAsync();

                        //更新登记客人单表
                        var data = await db.Ado.SqlQueryAsync<BillInfo>("SELECT * FROM BillInfo ORDER BY BillNo");
                        foreach (var oldBillInfo in data)
                        {
                            // Every bill goes through the position lookup for CheckInTypeCode and
                            // the match-or-first fallback for IDType.
                            var index = oldBillInfo.CheckInTypeCode.ToInt();
                            var customerType = newCustomerTypes.Count > index ? newCustomerTypes[index] : newCustomerTypes.FirstOrDefault();
                            oldBillInfo.CheckInTypeCode = customerType?.TypeCode;

                            var peper = newPaperTypes.FirstOrDefault(b => b.TypeCode == oldBillInfo.IDType);
                            oldBillInfo.IDType = peper?.TypeCode ?? newPaperTypes.FirstOrDefault()?.TypeCode;

                            await Db.Deleteable<BillInfo>().Where(b => b.BillNo == oldBillInfo.BillNo).ExecuteCommandAsync();

                            await Db.Insertable(oldBillInfo).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("BillRooms", true))
                    {
                        //获取新系统数据
                        var newRoomTypes = await Db.Queryable<RoomType>().ToListAsync();

                        //更新登记客人房间明细表
                        var data = await db.Ado.SqlQueryAsync<BillRooms>("SELECT *,RoomType AS UpdateUser FROM BillRooms ORDER BY BillNo");
                        foreach (var oldBillRoom in data)
                        {
                            //兼容子房间号"000"
                            if (oldBillRoom.SubRoomCode == "000")
                                oldBillRoom.SubRoomCode = "";

                            var newRoomType = newRoomTypes.FirstOrDefault(r => r.TypeName == oldBillRoom.UpdateUser);
                            oldBillRoom.RoomTypeId = newRoomType?.Id ?? 0;
                            oldBillRoom.UpdateUser = null;

                            // CheckInTypeCode on bill rooms is set to null.
                            oldBillRoom.CheckInTypeCode = null;

                            await Db.Deleteable<BillRooms>().Where(b =>
                                b.BillNo == oldBillRoom.BillNo
                                && b.BuildingCode == oldBillRoom.BuildingCode
                                && b.LayerCode == oldBillRoom.LayerCode
                                && b.RoomCode == oldBillRoom.RoomCode
                                && b.SubRoomCode == oldBillRoom.SubRoomCode
                                ).ExecuteCommandAsync();

                            await Db.Insertable(oldBillRoom).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("RoomCardCodeList", true))
                    {
                        //获取新系统数据
                        var newPaperTypes = await Db.Queryable<PaperType>().ToListAsync();

                        //更新批量制卡表
                        var data = await db.Ado.SqlQueryAsync<RoomCardCodeList>("SELECT * FROM RoomCardCodeList");
                        foreach (var oldRoomCardCodeList in data)
                        {
                            //兼容子房间号"000"
                            if (oldRoomCardCodeList.SubRoomCode == "000")
                                oldRoomCardCodeList.SubRoomCode = "";

                            // An unmatched or empty IDType becomes the first target paper type's
                            // code.
                            var peper = newPaperTypes.FirstOrDefault(b => b.TypeCode == oldRoomCardCodeList.IDType);
                            oldRoomCardCodeList.IDType = peper?.TypeCode ?? newPaperTypes.FirstOrDefault()?.TypeCode;

                            await Db.Deleteable<RoomCardCodeList>().Where(b =>
                                b.BuildingCode == oldRoomCardCodeList.BuildingCode
                                && b.LayerCode == oldRoomCardCodeList.LayerCode
                                && b.RoomCode == oldRoomCardCodeList.RoomCode
                                && b.SubRoomCode == oldRoomCardCodeList.SubRoomCode
                                && b.CardCode == oldRoomCardCodeList.CardCode
                                ).ExecuteCommandAsync();

                            await Db.Insertable(oldRoomCardCodeList).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("MakeCardRecord", true))
                    {
                        //获取新系统数据
                        var newCustomerTypes = await Db.Queryable<CustomerType>().ToListAsync();
                        var newPaperTypes = await Db.Queryable<PaperType>().ToListAsync();

                        //更新制卡记录表
                        var data = await db.Ado.SqlQueryAsync<MakeCardRecord>("SELECT * FROM MakeCardRecord ORDER BY AutoCode");
                        foreach (var oldMakeCardRecord in data)
                        {
                            if (oldMakeCardRecord.CheckInTypeCode is not null)
                            {
                                var index = oldMakeCardRecord.CheckInTypeCode.ToInt();
                                var customerType = newCustomerTypes.Count > index ? newCustomerTypes[index] : newCustomerTypes.FirstOrDefault();
                                oldMakeCardRecord.CheckInTypeCode = customerType?.TypeCode;
                            }

                            // Only a non-empty IDType is remapped on card records.
                            if (oldMakeCardRecord.IDType.IsNotEmptyOrNull())
                            {
                                var peper = newPaperTypes.FirstOrDefault(b => b.TypeCode == oldMakeCardRecord.IDType);
                                oldMakeCardRecord.IDType = peper?.TypeCode ?? newPaperTypes.FirstOrDefault()?.TypeCode;
                            }
                            //兼容子房间号"000"
                            if (oldMakeCardRecord.SubRoomCode == "000")
                                oldMakeCardRecord.SubRoomCode = "";

                            await Db.Deleteable<MakeCardRecord>().Where(b => b.AutoCode == oldMakeCardRecord.AutoCode).ExecuteCommandAsync();
                            await Db.Insertable(oldMakeCardRecord).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("CardState", true))
                    {
                        //更新卡状态表
                        var data = await db.Ado.SqlQueryAsync<CardState>("SELECT * FROM CardState");
                        foreach (var oldCardState in data)
                        {
                            await Db.Deleteable<CardState>().Where(b => b.CardCode == oldCardState.CardCode).ExecuteCommandAsync();
                            await Db.Insertable(oldCardState).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("CardConsumeType", true))
                    {
                        //更新卡消费类型表
                        var data = await db.Ado.SqlQueryAsync<CardConsumeType>("SELECT TypeCode,ConsumeName,Enabled,DefaultAmount,StartTime AS CreateTime,EndTime AS UpdateTime,CardInvalidAtTimeToday FROM CardConsumeType");
                        foreach (var oldCardConsumeType in data)
                        {
                            // The DefaultAmount rules are the same: -1 becomes 0 without day
                            // counting, 0 becomes null with day counting, and anything else is
                            // kept without it.
                            if (oldCardConsumeType.DefaultAmount == -1)
                            {
                                oldCardConsumeType.DefaultAmount = 0;
                                oldCardConsumeType.CountByCheckInDay = false;
                            }
                            else if (oldCardConsumeType.DefaultAmount == 0)
                            {
                                oldCardConsumeType.DefaultAmount = null;
                                oldCardConsumeType.CountByCheckInDay = true;
                            }
                            else
                                oldCardConsumeType.CountByCheckInDay = false;
                            oldCardConsumeType.StartTime = oldCardConsumeType.CreateTime?.ToTime();
                            oldCardConsumeType.CreateTime = null;
                            oldCardConsumeType.EndTime = oldCardConsumeType.UpdateTime?.ToTime();
                            oldCardConsumeType.UpdateTime = null;

                            await Db.Deleteable<CardConsumeType>().Where(b => b.TypeCode == oldCardConsumeType.TypeCode).ExecuteCommandAsync();
                            await Db.Insertable(oldCardConsumeType).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("CardConsumeOrders", true))
                    {
                        //更新卡消费订单表
                        var data = await db.Ado.SqlQueryAsync<CardConsumeOrders>("SELECT * FROM CardConsumeOrders");
                        foreach (var oldCardConsumeOrder in data)
                        {
                            await Db.Deleteable<CardConsumeOrders>().Where(b => b.AutoCode == oldCardConsumeOrder.AutoCode && b.TypeCode == oldCardConsumeOrder.TypeCode).ExecuteCommandAsync();
                            await Db.Insertable(oldCardConsumeOrder).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    if (db.DbMaintenance.IsAnyTable("CardConsumeRecords", true))
                    {
                        //更新卡消费记录表
                        var data = await db.Ado.SqlQueryAsync<CardConsumeRecords>("SELECT * FROM CardConsumeRecords");
                        foreach (var oldCardConsumeRecord in data)
                        {
                            await Db.Deleteable<CardConsumeRecords>().Where(b => b.AutoCode == oldCardConsumeRecord.AutoCode && b.TypeCode == oldCardConsumeRecord.TypeCode && b.SeqNo == oldCardConsumeRecord.SeqNo).ExecuteCommandAsync();
                            await Db.Insertable(oldCardConsumeRecord).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;
                    }

                    // As on the SQL Server path, these rows are aggregated from the Access
                    // MakeCardRecord table, with type 19 split per room.
                    if (Db.DbMaintenance.IsAnyTable("KeyCardReplaceNo", true))
                    {
                        //更新普通卡替换序号表
                        var data = await db.Ado.SqlQueryAsync<KeyCardReplaceNo>(@"SELECT CardTypeCode,MAX(ReplaceNo) AS ReplaceNo FROM MakeCardRecord WHERE CardTypeCode<>19 AND ReplaceNo IS NOT NULL GROUP BY CardTypeCode ORDER BY CardTypeCode");
                        foreach (var oldKeyCardReplaceNo in data)
                        {

                            await Db.Deleteable<KeyCardReplaceNo>().Where(b => b.CardTypeCode == oldKeyCardReplaceNo.CardTypeCode && b.ReplaceNo == oldKeyCardReplaceNo.ReplaceNo).ExecuteCommandAsync();
                            await Db.Insertable(oldKeyCardReplaceNo).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;

                        //更新梯控卡替换序号
                        data = await db.Ado.SqlQueryAsync<KeyCardReplaceNo>(@"SELECT CardTypeCode,RoomName AS UpdateUser,MAX(ReplaceNo) AS ReplaceNo FROM MakeCardRecord WHERE CardTypeCode=19 AND ReplaceNo IS NOT NULL GROUP BY CardTypeCode,RoomName ORDER BY CardTypeCode");
                        foreach (var oldKeyCardReplaceNo in data)
                        {
                            // RoomInfo rows imported earlier in this transaction resolve the room
                            // name; if none is found, RoomInfoId stays null.
                            var newRoomInfo = await Db.Queryable<RoomInfo>().Where(r => r.RoomName == oldKeyCardReplaceNo.UpdateUser).FirstAsync();
                            oldKeyCardReplaceNo.RoomInfoId = newRoomInfo?.Id;
                            oldKeyCardReplaceNo.UpdateUser = null;

                            await Db.Deleteable<KeyCardReplaceNo>().Where(b => b.CardTypeCode == oldKeyCardReplaceNo.CardTypeCode && b.RoomInfoId == oldKeyCardReplaceNo.RoomInfoId && b.ReplaceNo == oldKeyCardReplaceNo.ReplaceNo).ExecuteCommandAsync();
                            await Db.Insertable(oldKeyCardReplaceNo).ExecuteCommandAsync();
                        };
                        intrecCount += data.Count;

                    }

                    // One commit covers all tables and is followed by the OnDatabasesRestored
                    // broadcast.
                    await Db.Ado.CommitTranAsync();

                    //通知客户端数据库已恢复
                    await _hubContext.Clients.All.SendAsync("OnDatabasesRestored");
                }
                catch (Exception)
                {
                    // Rollback and rethrow leave Db as it was before the import.
                    await Db.Ado.RollbackTranAsync();
                    throw;
                }

                db.Close();

                // Reports the total count together with the restart notice.
                return Success(null, L.Text["旧系统数据库已导入成功\r\n累计已导入{0}条记录\r\n需要重启系统才能正常使用", intrecCount]);
            }
        }
    }
}
