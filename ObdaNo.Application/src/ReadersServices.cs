/*
 * Registers card readers identified by the pair ReaderSN and ClientSN, and offers a paged sync, a
 * lookup, get-or-create, and an upsert named Create. Every lookup matches on both serial values,
 * so the same ReaderSN under another ClientSN is a separate record. GetOrCreate inserts without
 * logging, while Create logs either an update or an add through the log service.
 */
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Infrastructure.Shared.Extensions;


namespace ObdaNo.Application;
public class ReadersServices : BaseServices<Readers>, IReadersServices, ITransient, IDynamicApiController
{
    private readonly ICommonServices _commonServices;
    private readonly ISysLogServices _sysLogServices;
    public ReadersServices(IReadersRepository readersRepository, ICommonServices commonServices, ISysLogServices sysLogServices)
        : base(readersRepository)
    {
       _commonServices = commonServices;
        _sysLogServices = sysLogServices;
    }

    public async Task<ResultDto<PageModel<Readers>>> SyncData(int pageIndex, int pageSize = 500)
    {
        var result = await QueryPage(null, pageIndex, pageSize, "Id");
        return Success(result);
    }

    public async Task<ResultDto<Readers>> GetOrCreate(Readers localReader)
    {
        // When IsNullOrEmpty is true for the reader, a failure with no message is returned.
        if (localReader.IsNullOrEmpty())
        {
            return Fail<Readers>();
        }
        var dbReader = await Single(r => r.ReaderSN == localReader.ReaderSN && r.ClientSN == localReader.ClientSN);
        if (dbReader == null)
        {
            // The caller's own object is stamped and inserted, so the returned reader is that same
            // instance, now carrying the new Id.
            dbReader = localReader;
            dbReader.RegistDate = DateTime.Now;
            dbReader.IsDisabled = false;
            dbReader.CreateUser = this._commonServices.GetUserId();
            dbReader.CreateTime = DateTime.Now;
            // 插入读头
            dbReader.Id = await Add(dbReader);
        }
        return Success(dbReader);
    }

    public async Task<ResultDto<Readers>> Read(Readers readers)
    {
        if (readers.IsNullOrEmpty())
        {
            return Fail<Readers>();
        }
        var dbReaders = await Single(r => r.ReaderSN == readers.ReaderSN && r.ClientSN == readers.ClientSN);
        // No match still returns success with null data.
        return Success(dbReaders);
    }
    public async Task<ResultDto<int>> Create(Readers readers)
    {
        if (readers.IsNullOrEmpty())
        {
            return Fail<int>();
        }
        var dbReaders = await Single(r => r.ReaderSN == readers.ReaderSN && r.ClientSN == readers.ClientSN);
        if (dbReaders != null)
        {
            // 使用相同读头设备号的读头视为同一个物理读头
            readers.Id = dbReaders.Id;
            readers.RegistDate = DateTime.Now;
            readers.UpdateUser = _commonServices.GetUserId();
            readers.UpdateTime = DateTime.Now;
            // The Update result is not checked, and the stored Id is returned either way.
            await Update(readers);
            await _sysLogServices.AuditUpdate<Readers>(nameof(ReadersServices), dbReaders, readers, nameof(Create));
            return Success(readers.Id);
        }
        readers.RegistDate = DateTime.Now;
        readers.CreateUser = _commonServices.GetUserId();
        readers.CreateTime = DateTime.Now;
        // Unlike GetOrCreate, this path also sets the key on the reader and logs the add.
        var id = await Add(readers);
        readers.Id = id;
        
        await _sysLogServices.AuditAdd<Readers>(nameof(ReadersServices), readers, nameof(Create));
        return Success(id);
    }
}
