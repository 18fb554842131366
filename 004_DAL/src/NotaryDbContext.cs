using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using DAL.DAOs;
using System;
using System.Data.Common;
using Common.Interfaces;
using Common.Models;

namespace DAL
{
	public class NotaryDbContext : DbContext, INotaryDbContext
	{
		/// <summary>
		/// Used only to report failures from addColumnsToDatabase.
		/// </summary>
		private readonly ILogs _log;

		public DbSet<AdditionalNotaryDocumentDAO> AdditinalNotoryDocuments { get; set; }

		public DbSet<CustomerApprovalDAO> CustomerApprovals { get; set; }

		public DbSet<CustomerApprovalFileDAO> CustomerApprovalFiles { get; set; }

		public DbSet<TemplateDAO> Templates { get; set; }

		public DbSet<NotaryRecordDAO> NotaryRecords { get; set; }

		public DbSet<SigningProfileDAO> SigningProfile { get; set; }

		public DbSet<UserSettingDAO> UserSettings { get; set; }

		public NotaryDbContext(ILogs log)
		{
			_log = log;
		}

		/// <summary>
		/// Sensitive data logging puts parameter values into EF's logs and exception messages.
		/// </summary>
		protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
			=> optionsBuilder.UseQueryTrackingBehavior(QueryTrackingBehavior.NoTracking)
							 .UseSqlite($"Filename={System.IO.Path.Combine(AppContext.BaseDirectory, Cache.DbFileName)}")
							 .EnableSensitiveDataLogging(true);

		/// <summary>
		/// Returns false as soon as one missing column cannot be added, and the later columns are
		/// left unchecked. For example, if WillDate's ALTER fails, Copies and IdType are neither
		/// checked nor added. Returns true once all four columns exist.
		/// </summary>
		public bool FirstInit()
		{
			// EnsureCreated builds the schema from the current model when the database has none;
			// Migrate then applies any pending migrations.
			Database.EnsureCreated();
			Database.Migrate();
			if (!checkIfColumnsExist("WillNumber") && !addColumnsToDatabase("WillNumber"))
			{
				return false;
			}
			if (!checkIfColumnsExist("WillDate") && !addColumnsToDatabase("WillDate", "TEXT NOT NULL DEFAULT '0001-01-01 00:00:00'"))
			{
				return false;
			}
			// Passing exactly INTEGER makes addColumnsToDatabase set existing rows' Copies to 1.
			if (!checkIfColumnsExist("Copies") && !addColumnsToDatabase("Copies", "INTEGER"))
			{
				return false;
			}
			// This type text is not exactly INTEGER, so no backfill runs; existing rows get 0 from
			// the DEFAULT.
			if (!checkIfColumnsExist("IdType", "CustomerApproval") && !addColumnsToDatabase("IdType", "INTEGER NOT NULL DEFAULT 0", "CustomerApproval"))
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Reads the column list of the table (NotaryRecord unless named); an exact, case-sensitive name match counts as
		/// present.
		/// </summary>
		private bool checkIfColumnsExist(string colName, string tableName = "NotaryRecord")
		{
			string sqlQuery = $"PRAGMA table_info({tableName})";
			using (DbCommand command = Database.GetDbConnection().CreateCommand())
			{
				command.CommandText = sqlQuery;
				Database.OpenConnection();
				using (var reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						if (reader["name"].ToString() == colName)
						{
							return true;
						}
					}
				}
			}
			return false;


		}

		/// <summary>
		/// Adds one column to the table (NotaryRecord unless named), logging and returning false on any error. Names and
		/// types come only from FirstInit and are placed straight into the SQL text.
		/// </summary>
		private bool addColumnsToDatabase(string colName, string colType = "TEXT", string tableName = "NotaryRecord")
		{
			try
			{
				using (var transaction = Database.BeginTransaction())
				{
					var cmdraw = $"ALTER TABLE {tableName} ADD COLUMN {colName} {colType};";
					Database.ExecuteSqlRaw(cmdraw);
					// The backfill runs only for the exact type text INTEGER and always targets
					// NotaryRecord, whatever tableName is.
					if (colType == "INTEGER")
					{
						cmdraw = $"UPDATE NotaryRecord SET {colName} = 1 WHERE {colName} IS NULL;";
						Database.ExecuteSqlRaw(cmdraw);
					}
					// An exception before this line skips the commit, and disposing the
					// uncommitted transaction rolls back both statements.
					transaction.Commit();
				}
				return true;
			}
			catch (Exception e)
			{
				_log.Error("Something went wrong in NotaryDbContext AddColumnsToDatabase - [" + colName + "]: " + e);
				return false;
			}
		}

		protected override void OnModelCreating(ModelBuilder modelBuilder)
		{
			base.OnModelCreating(modelBuilder);

			modelBuilder.Entity<AdditionalNotaryDocumentDAO>().HasKey(x => x.Id);
			modelBuilder.Entity<NotaryRecordDAO>().HasKey(x => x.Id);
			modelBuilder.Entity<CustomerApprovalDAO>().HasKey(x => x.Id);
			modelBuilder.Entity<CustomerApprovalFileDAO>().HasKey(x => x.Id);
			modelBuilder.Entity<TemplateDAO>().HasKey(x => x.Id);
			modelBuilder.Entity<SigningProfileDAO>().HasKey(x => x.Id);
			modelBuilder.Entity<UserSettingDAO>().HasKey(x => x.Key);

			// Deleting a notary record cascades to its approvals and extra documents, and deleting
			// an approval cascades to its files.
			modelBuilder.Entity<NotaryRecordDAO>().
			   HasMany(x => x.CustomerApproval).
			   WithOne(n => n.NotoryRecord).
			   HasForeignKey(f => f.NorotyRecordID).
			   OnDelete(DeleteBehavior.Cascade);

			modelBuilder.Entity<NotaryRecordDAO>().
			   HasMany(x => x.AdditinalNotaryDocuments).
			   WithOne(n => n.NotoryRecord).
			   HasForeignKey(f => f.NorotyRecordID).
			   OnDelete(DeleteBehavior.Cascade);

			modelBuilder.Entity<CustomerApprovalDAO>().
			   HasMany(x => x.CustomerApprovalFiles).
			   WithOne(n => n.CustomerApproval).
			   HasForeignKey(f => f.CustomerApprovalId).
			   OnDelete(DeleteBehavior.Cascade);

			AddDefaultData(modelBuilder);
		}

		private void AddDefaultData(ModelBuilder modelBuilder)
		{

		}
	}
}
