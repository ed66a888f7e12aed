/*
 * Stores accounts in the local SQLite "Account" table through AccountEntity, which adds the
 * primary key mapping on Id. Loads and deletes go by Id, and SaveAccount upserts by looking the Id
 * up and then inserting a mapped new row or updating the mapped existing one. Returned accounts
 * are the AccountEntity instances themselves.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Pelvario.DeviceInstaller.Core.Entities;
using AutoMapper;
using SQLite;

namespace Pelvario.DeviceInstaller.Services.Data.Local
{
    [SQLite.Table("Account")]
    public class AccountEntity : Core.Entities.Account
    {
        /// <summary>
        /// Find and Delete by id rely on this primary key.
        /// </summary>
        [SQLite.PrimaryKey]
        public override int Id { get => base.Id; set => base.Id = value; }
    }

    public class AccountsDao : IAccountsDao
    {
        private readonly SQLiteConnection _db;
        private readonly IMapper _mapper;

        public AccountsDao(SQLiteConnection db, IMapper mapper)
        {
            _db = db;
            _mapper = mapper;
        }

        public Core.Entities.Account LoadAccount(int id)
        {
            var entity = GetAccount(id);
            return entity;
        }

        public IEnumerable<Core.Entities.Account> LoadAccounts()
        {
            // Reads the whole table into memory.
            var entities = _db.Table<AccountEntity>().ToList();// select query
            
            return entities;
        }

        public Core.Entities.Account SaveAccount(Core.Entities.Account account)
        {
            var entity = InsertOrUpdate(account);
            return entity;
        }

        public bool DeleteAccount(int id)
        {   
            // Delete reports rows removed, so a missing id gives 0 and false.
            var count = _db.Delete<AccountEntity>(id);
            return count > 0;
        }

        internal AccountEntity GetAccount(int id)
        {
            // Returns null when no row has this id.
            return _db.Find<AccountEntity>(id);
        }

        internal AccountEntity InsertOrUpdate(Core.Entities.Account account)
        {
            var entity = GetAccount(account.Id);
            if (entity == null)
            {
                // The new entity starts with the account's ActivationDate set before the mapper
                // copies the account onto it.
                entity = _mapper.Map<Core.Entities.Account, AccountEntity>(account, new AccountEntity(){ ActivationDate = account.ActivationDate});
                _db.Insert(entity);
            }
            else
            {
                // Maps onto the loaded row, so any column the mapper does not copy keeps its
                // stored value.
                entity = _mapper.Map<Core.Entities.Account, AccountEntity>(account, entity);
                _db.Update(entity);
            }

            return entity;
        }
    }
}
