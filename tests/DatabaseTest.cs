/*
 * Gives each derived test class its own database file in the temp folder and points the static
 * UnitOfWork.ConnectionString at it, so every UnitOfWork a test opens later reads the same data.
 * The constructor also stores inspectorate code 45 and one inspector and places them in Current;
 * because both settings are static, the assembly runs its tests one at a time.
 */
using System;
using System.Data.Entity;
using System.IO;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using SqlServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IS.DaldeNia.DAL.Registration.Tests
{
    /// <summary>
    /// Each test gets a fresh database built from src/Database, an open unit of work and a
    /// signed-in inspectorate (Current).
    /// </summary>
    public abstract class DatabaseTest : IDisposable
    {
        /// <summary>
        /// A new Guid per instance keeps each test's file apart from every other test's.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), "daldenia-" + Guid.NewGuid() + ".db");

        protected readonly UnitOfWork Uow;

        static DatabaseTest()
        {
            // Runs once, before any context is built, so every UnitOfWork uses this configuration.
            DbConfiguration.SetConfiguration(new SqlServerStandInConfiguration());
        }

        protected DatabaseTest()
        {
            UnitOfWork.ConnectionString = SqlServerDatabase.Create(path);
            Uow = new UnitOfWork(false);
            Current.Inspectorate = Store(new Inspectorate { Code = 45 });
            Current.Inspector_Id = Store(new Inspector { Inspectorate = Current.Inspectorate }).Id;
        }

        /// <summary>
        /// Saves at once, so the returned entity already carries its generated Id.
        /// </summary>
        protected T Store<T>(T entity) where T : class
        {
            Uow.DbSet<T>().Add(entity);
            Uow.SaveChanges();
            return entity;
        }

        public void Dispose()
        {
            Uow.Dispose();
            // Also removes the -wal and -shm files kept beside the database.
            foreach (var file in new[] { path, path + "-wal", path + "-shm" })
                File.Delete(file);
        }
    }
}
