/*
 * Abstracts the Entity Framework Core context, exposing one DbSet per stored entity plus change
 * tracking and saving, so connectors receive the context through this interface.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using DAL.DAOs;
using Common.Interfaces;
using Common;
#nullable enable
namespace DAL
{
    public interface INotaryDbContext
    {
        public DbSet<AdditionalNotaryDocumentDAO> AdditinalNotoryDocuments { get; set; }
        public DbSet<CustomerApprovalDAO> CustomerApprovals { get; set; }
        public DbSet<CustomerApprovalFileDAO> CustomerApprovalFiles { get; set; }
        public DbSet<TemplateDAO> Templates { get; set; }
        public DbSet<NotaryRecordDAO> NotaryRecords { get; set; }
        public DbSet<SigningProfileDAO> SigningProfile { get; set; }
        public DbSet<UserSettingDAO> UserSettings { get; set; }
        /// <summary>
        /// Gives access to tracked entities and their states, such as rows marked modified by
        /// UpdateRange.
        /// </summary>
        ChangeTracker ChangeTracker { get; }
        int SaveChanges();
        bool FirstInit();
    }
}
