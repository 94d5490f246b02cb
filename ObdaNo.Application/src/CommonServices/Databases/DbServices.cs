/*
 * Brings the MySQL database to the schema and seed data the application expects, and offers a
 * connectivity probe. All methods of an instance share one SqlSugar client, fetched lazily from
 * the unit-of-work manager. UpdateDb runs schema changes first and data seeding second. Each
 * change sits in its own try/catch, so a failed step is logged under its name and the rest still
 * run. Schema steps check metadata before altering, and seed inserts use WHERE NOT EXISTS, so
 * reruns mostly leave existing objects and rows untouched. Seeding also reconciles two System
 * variables with the application config file, and the database value takes precedence.
 */
using ObdaNo.Domain.Model.Entities;
using Furion;
using Furion.DependencyInjection;
using SqlSugar;
using Serilog;
using System.Diagnostics.CodeAnalysis;
using Application;
using Domain.IRepository.UnitOfWorks;
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Extensions;

namespace ObdaNo.Application.CommonServices.Databases
{
    /// <summary>
    /// Registered with a transient lifetime through Furion's ITransient marker, so each resolved
    /// instance caches its own client in _db.
    /// </summary>
    public class DbServices : ITransient
    {
        private readonly IUnitOfWorkManage _unitOfWorkManage;
        /// <summary>
        /// Stays null until Db is first read; the attributes tell nullability analysis that it may
        /// hold null.
        /// </summary>
        [AllowNull, MaybeNull]
        private ISqlSugarClient _db;

        public DbServices(IUnitOfWorkManage unitOfWorkManage)
        {
            _unitOfWorkManage = unitOfWorkManage;
        }

        /// <summary>
        /// Returns the client from GetDbClient on first access and the same instance afterwards, so
        /// every query in UpdateScheme and UpdateData goes through one client.
        /// </summary>
        public ISqlSugarClient Db { 
            get
            {
                _db ??= _unitOfWorkManage.GetDbClient();
                return _db;
            }
        }

        /// <summary>
        /// Treats the database as online when a full read of Employees succeeds. Any exception,
        /// whether from a connection failure or a missing table, yields false. The query loads
        /// every row, so its cost grows with the table.
        /// </summary>
        public async Task<bool> CheckDbIsOnline()
        {
            try
            {
                await Db.Ado.SqlQueryAsync<Employees>("SELECT * FROM Employees");
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Update Db
        /// </summary>
        /// <returns></returns>
        public async Task UpdateDb()
        {
            // Schema changes run before seeding. Neither method rethrows, so UpdateDb completes
            // even when individual steps fail, and those failures appear only in the log.
            await UpdateScheme();
            await UpdateData();
        }

        /// <summary>
        /// Each schema step is wrapped on its own, so a failure logs the step name and the next
        /// step still runs. Steps check for existing objects before creating them, so a rerun is
        /// mostly a no-op.
        /// </summary>
        async Task UpdateScheme()
        {
            string sql = "";

            try
            {//卡操作记录

                // The log table is created before the three triggers below, which insert into it.
                // IF NOT EXISTS makes a rerun do nothing. Rows written by the triggers leave the
                // CreateUser, CreateTime, UpdateUser and UpdateTime columns null.
                sql = @"create  table  IF NOT EXISTS CardStateLog(
     Id INT auto_increment primary key,
     CardStateId int,
     CardCode VARCHAR(8) default '' not null,
     State INT(10) null,
     LastMakeCardAutoCode INT(10) null,
     Action char(1),
     IsProcess bit,
     CreateUser VARCHAR(128) null,
     CreateTime DATETIME null,
     UpdateUser VARCHAR(128) null,
     UpdateTime DATETIME null
);"; await Db.Ado.ExecuteCommandAsync(sql);

            }
            catch (Exception ex)
            {
                Log.Error("Create CardStateLog:" + ex);
            }

            try
            {//卡操作记录表触发器 Insert

                // MySQL 5.7 has no CREATE TRIGGER IF NOT EXISTS, so the trigger's existence is
                // checked in information_schema first. The check matches the name within the
                // current schema only.
                var affectRows = await Db.Ado.GetIntAsync("SELECT COUNT(*) FROM information_schema.TRIGGERS WHERE TRIGGER_SCHEMA = DATABASE() AND TRIGGER_NAME = 'CardStateInsertTrigger'");
                // A count of zero means the trigger is missing in this schema. Any nonzero count
                // skips creation, so an existing trigger with a different body is kept as it is.
                if (affectRows == 0)
                {
                    // For every inserted CardState row, writes a log row copying NEW's Id,
                    // CardCode, State and LastMakeCardAutoCode, with Action 'C' and IsProcess 0.
                    sql = @"CREATE TRIGGER  CardStateInsertTrigger
    after INSERT ON CardState
    FOR EACH ROW
BEGIN
    INSERT INTO CardStateLog(CardStateId,CardCode,State,LastMakeCardAutoCode,Action,IsProcess)
    VALUES(NEW.Id,NEW.CardCode,NEW.State,NEW.LastMakeCardAutoCode,'C',0);
END;";

                    await Db.Ado.ExecuteCommandAsync(sql);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Create CardStateInsertTrigger:" + ex);
            }
            try
            {//卡操作记录表触发器 Update


                var affectRows = await Db.Ado.GetIntAsync("SELECT COUNT(*) FROM information_schema.TRIGGERS WHERE TRIGGER_SCHEMA = DATABASE() AND TRIGGER_NAME = 'CardStateUpdateTrigger'");
                if (affectRows == 0)
                {
                    // Same as the insert trigger, but with Action 'U' and the row values as they
                    // are after the update.
                    sql = @"CREATE TRIGGER CardStateUpdateTrigger
    after UPDATE ON CardState
    FOR EACH ROW
BEGIN
    INSERT INTO CardStateLog(CardStateId,CardCode,State,LastMakeCardAutoCode,Action,IsProcess)
    VALUES(NEW.Id,NEW.CardCode,NEW.State,NEW.LastMakeCardAutoCode,'U',0) ;
END;";

                    await Db.Ado.ExecuteCommandAsync(sql);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Create CardStateUpdateTrigger:" + ex);
            }
            try
            {//卡操作记录表触发器 Delete


                var affectRows = await Db.Ado.GetIntAsync("SELECT COUNT(*) FROM information_schema.TRIGGERS WHERE TRIGGER_SCHEMA = DATABASE() AND TRIGGER_NAME = 'CardStateDeleteTrigger'");
                if (affectRows == 0)
                {

                    // Delete triggers have only OLD, so the log row records the values the deleted
                    // CardState row held, with Action 'D'.
                    sql = @"CREATE TRIGGER CardStateDeleteTrigger
    after DELETE ON CardState
    FOR EACH ROW
BEGIN
    INSERT INTO CardStateLog(CardStateId,CardCode,State,LastMakeCardAutoCode,Action,IsProcess)
    VALUES(OLD.Id,OLD.CardCode,OLD.State,OLD.LastMakeCardAutoCode,'D',0) ;
END;";

                    await Db.Ado.ExecuteCommandAsync(sql);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Create CardStateDeleteTrigger:" + ex);
            }
            try
            {//修改Building IsMakeInstallCard
                // IsAnyColumn reads column metadata, so the ALTER runs only when IsMakeInstallCard
                // is missing. AFTER Remark needs that column to exist; otherwise the ALTER throws
                // and is logged.
                var isAnyColumn = Db.DbMaintenance.IsAnyColumn("Building", "IsMakeInstallCard");
                if (!isAnyColumn)
                {
                    sql = "ALTER TABLE Building ADD COLUMN IsMakeInstallCard bit NULL After Remark;";

                    await Db.Ado.ExecuteCommandAsync(sql);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Building add IsMakeInstallCard:" + ex);
            }
            try
            {//修改BuildingLayer IsMakeInstallCard
                // Same check for BuildingLayer, with the new column placed after Remark.
                var isAnyColumn = Db.DbMaintenance.IsAnyColumn("BuildingLayer", "IsMakeInstallCard");
                if (!isAnyColumn)
                {
                    sql = "ALTER TABLE BuildingLayer ADD COLUMN IsMakeInstallCard bit NULL after Remark;";

                    await Db.Ado.ExecuteCommandAsync(sql);
                }
            }
            catch (Exception ex)
            {
                Log.Error("BuildingLayer add IsMakeInstallCard:" + ex);
            }
            try
            {//修改RoomInfo IsMakeInstallCard
                // RoomInfo places the new column after LockAbortTime instead of Remark.
                var isAnyColumn = Db.DbMaintenance.IsAnyColumn("RoomInfo", "IsMakeInstallCard");
                if (!isAnyColumn)
                {
                    sql = "ALTER TABLE RoomInfo ADD COLUMN IsMakeInstallCard bit NULL after LockAbortTime;";

                    await Db.Ado.ExecuteCommandAsync(sql);
                }
            }
            catch (Exception ex)
            {
                Log.Error("RoomInfo add IsMakeInstallCard:" + ex);
            }
            try
            {//修改Readers IsDisabled

                // Only IsDisabled is checked, so all four statements run as one batch or not at
                // all. Once IsDisabled exists, Remark and the ReaderSN/ClientSN changes are not
                // attempted again. Both ADDs go after RegistDate, so Remark, added second, lands
                // between RegistDate and IsDisabled.
                var isAnyColumn = Db.DbMaintenance.IsAnyColumn("Readers", "IsDisabled");
                if (!isAnyColumn)
                {
                    sql = @"ALTER TABLE Readers ADD COLUMN IsDisabled bit NULL after RegistDate;
ALTER TABLE Readers ADD COLUMN Remark varchar(1024) NULL after RegistDate;
ALTER TABLE Readers modify COLUMN ReaderSN varchar(128)  default '' not null;
ALTER TABLE Readers modify COLUMN ClientSN varchar(128)  default '' not null;";

                    await Db.Ado.ExecuteCommandAsync(sql);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Readers add IsDisabled:" + ex);
            }

            //删除OpenLockRecord 索引
            try
            {
                // Tries SqlSugar's DropIndex first; when it returns false, a plain ALTER TABLE
                // drops the index instead. Exceptions from either attempt are discarded without a
                // log entry, unlike in the steps above.
                var isOpenLockRecordIndex = Db.DbMaintenance.DropIndex("AutoCode", "OpenLockRecord");
                if (!isOpenLockRecordIndex)
                {
                    sql = "ALTER TABLE OpenLockRecord DROP INDEX AutoCode;";

                    await Db.Ado.ExecuteCommandAsync(sql);
                }
            }
            catch (Exception)
            {
            }

        }
    
        /// <summary>
        /// Seeds default rows and syncs two System variables with the config file. affectRows adds
        /// up the row counts of every insert that ran, so one log line reports the total. Nothing
        /// is logged when every row already existed.
        /// </summary>
        async Task UpdateData()
        {
            int affectRows = 0;
            string sql;
            try
            {
                // INSERT ... SELECT ... FROM DUAL WHERE NOT EXISTS adds the Admin employee only
                // when no row with EmpID 'Admin' exists, so a rerun inserts zero rows.
                sql = @"INSERT INTO Employees(EmpID, EmpName,DeptID,OptPSW,IsOperator)
SELECT 'Admin', 'Admin',1,'18',1 FROM DUAL WHERE NOT EXISTS(SELECT EmpID FROM Employees WHERE EmpID='Admin');";
                affectRows += await Db.Ado.ExecuteCommandAsync(sql);
            }
            catch (Exception ex)
            {
                Log.Error("INSERT INTO Employees:" + ex);
            }

            try
            {
                // Unlike the Admin check, this NOT EXISTS covers the whole table. The Default room
                // type is added only when roomtype is empty, so a database with any room type gets
                // none.
                sql = @"INSERT INTO roomtype(TypeCode, TypeName,MaxCardCount,RoomPrice)
SELECT 'Default', 'Default',65535,0 FROM DUAL WHERE NOT EXISTS(SELECT TypeCode FROM roomtype);";
                affectRows += await Db.Ado.ExecuteCommandAsync(sql);
            }
            catch (Exception ex)
            {
                Log.Error("INSERT INTO roomtype:" + ex);
            }
            try
            {
                // Same whole-table rule: building 001 is seeded only into an empty building table.
                sql = @"INSERT INTO building(BuildingCode, BuildingName,LayQuantity,BuildingReplaceNo)
SELECT '001', '001',254,8 FROM DUAL WHERE NOT EXISTS(SELECT BuildingCode FROM building);";
                affectRows += await Db.Ado.ExecuteCommandAsync(sql);
            }
            catch (Exception ex)
            {
                Log.Error("INSERT INTO building:" + ex);
            }
            try
            {
                // The two customer types are checked by TypeCode, so each is added if missing even
                // when other types exist. Both statements share one try, so if the first throws,
                // the second is skipped.
                sql = @"INSERT INTO CustomerType(TypeCode, TypeName,Enabled,CalcPriceType,EndTime,EndTimeString,Remark)
SELECT 'Individual_Guest', '散客',1,0,'12:05:00','12:05','Built-in type' FROM DUAL WHERE NOT EXISTS(SELECT TypeCode FROM CustomerType WHERE TypeCode='Individual_Guest');";
                affectRows += await Db.Ado.ExecuteCommandAsync(sql);
                sql = @"INSERT INTO CustomerType(TypeCode, TypeName,Enabled,CalcPriceType,EndTime,EndTimeString,Remark)
SELECT 'Group_Guest', '团队',1,0,'12:05:00','12:05','Built-in type' FROM DUAL WHERE NOT EXISTS(SELECT TypeCode FROM CustomerType WHERE TypeCode='Group_Guest');";
                affectRows += await Db.Ado.ExecuteCommandAsync(sql);
            }
            catch (Exception ex)
            {
                Log.Error("INSERT INTO CustomerType:" + ex);
            }
            try
            {
                // The id and name are constants interpolated into the SQL text. NOT EXISTS matches
                // on FuncID alone, so an existing row with id 79 keeps whatever name it has.
                const int funcId = 79;
                const string funcName = "登录手持机";
                sql = $@"INSERT INTO sysfunctions(FuncID, FuncName,Enabled,GroupID,SortID)
SELECT {funcId}, '{funcName}',1,8,4 FROM DUAL WHERE NOT EXISTS(select FuncID from sysfunctions where FuncID={funcId});";
                affectRows += await Db.Ado.ExecuteCommandAsync(sql);
            }
            catch (Exception ex)
            {
                Log.Error("INSERT INTO sysfunctions:" + ex);
            }

            try
            {
                // FirstAsync yields null when no System/UpdateSource row exists, which selects the
                // seeding branch below.
                var systemUpdateSource = await Db.Queryable<SysVarDefine>().Where(s => s.GroupID == "System" && s.VarName == "UpdateSource").FirstAsync();
                if (systemUpdateSource == null)
                {
                    var enumValues = new[] { UpdateSource.AliyunOss, UpdateSource.Github, UpdateSource.Gitee, UpdateSource.YiDongOss, UpdateSource.Debug };
                    // Random.Shared.Next(5) returns 0 to 4, so each listed value is equally
                    // likely. The choice is made only once, because on later runs the row exists
                    // and this branch is skipped.
                    var updateSource = enumValues[Random.Shared.Next(enumValues.Length)];
                    systemUpdateSource = new SysVarDefine { GroupID = "System", VarName = "UpdateSource", VarValue = updateSource.ToInt().ToString() };
                    affectRows += await Db.Insertable(systemUpdateSource).ExecuteCommandAsync();
                }

                // The stored value wins: the config's UpdateSource is overwritten from the
                // database, and the file is saved only when the two differ. For example, a row
                // holding "2" sets the config to (UpdateSource)2.
                var updateSource2 = (UpdateSource)systemUpdateSource.VarValue.ToInt();
                // Resolved through Furion's App service locator rather than injected through the
                // constructor.
                var applicationConfigService = App.GetRequiredService<ApplicationConfigService>();
                var config = await applicationConfigService.GetConfigAsync();
                if (config.UpdateSource != updateSource2)
                {
                    config.UpdateSource = updateSource2;
                    await applicationConfigService.SaveConfigAsync(config);
                }
            }
            catch (Exception ex)
            {
                Log.Error("INSERT INTO sysvardefine UpdateSource:" + ex);
            }

            try
            {//修改CompanyId
                var applicationConfigService = App.GetRequiredService<ApplicationConfigService>();
                var config = await applicationConfigService.GetConfigAsync();
                // With no row and no config Id, a fresh GUID is written to both. With no row but a
                // config Id, the config value is copied into the database. An existing row is
                // copied into the config.
                var systemCompanyId = await Db.Queryable<SysVarDefine>().Where(s => s.GroupID == "System" && s.VarName == "CompanyId").FirstAsync();
                if (systemCompanyId == null && config.Id.IsNullOrEmpty())
                {
                    systemCompanyId = new SysVarDefine { GroupID = "System", VarName = "CompanyId", VarValue = Guid.NewGuid().ToString() };
                    affectRows += await Db.Insertable(systemCompanyId).ExecuteCommandAsync();
                    config.Id = systemCompanyId.VarValue;
                    await applicationConfigService.SaveConfigAsync(config);
                }
                else if (systemCompanyId == null && config.Id.IsNotNullOrEmpty())
                {
                    systemCompanyId = new SysVarDefine { GroupID = "System", VarName = "CompanyId", VarValue =config.Id };
                    affectRows += await Db.Insertable(systemCompanyId).ExecuteCommandAsync();
                }
                else if (systemCompanyId != null && config.Id.IsNullOrEmpty() || systemCompanyId != null && config.Id.IsNotNullOrEmpty())
                {
                    // Both halves of the condition reduce to systemCompanyId != null, so any
                    // existing row overrides the config Id. With row "B" and config "A", the
                    // config becomes "B"; it is saved even when the two already match.
                    config.Id=systemCompanyId.VarValue;
                    await applicationConfigService.SaveConfigAsync(config);
                }
            }
            catch (Exception ex)
            {
                Log.Error("INSERT INTO sysvardefine CompanyId:" + ex);
            }
            if (affectRows > 0)
            {
                Log.Information("Update Data affect Rows:" + affectRows.ToString());
            }

        }
    }
}
