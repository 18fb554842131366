/*
 * Converts stored DAO rows back into domain models, and each method returns null for a null input.
 * ToNotaryRecord walks the record graph, using ToCustomerApproval (which calls
 * ToCustomerApprovalFiles) and ToAdditinalNotoryDocument for the nested collections; a null
 * collection stays null. Each converter copies Id, which the DAO constructors other than
 * TemplateDAO's leave unset.
 */
using System;
using System.Linq;
using Common.Models;
using D = Common.Enums;
using DAL.DAOs;

namespace DAL.Extensions
{
    public static class DAOExtension
    {
		/// <summary>
		/// Copies all seven TemplateDAO columns one to one.
		/// </summary>
		public static Template ToTemplate(this TemplateDAO templateDAO)
		{
			if (templateDAO == null)
			{
				return null;
			}

			return new Template
			{
				Id = templateDAO.Id,
				Name = templateDAO.Name,
				RemoteServerTemplateId = templateDAO.RemoteServerTemplateId,
				RemoteUpdateDate = templateDAO.RemoteUpdateDate,
				TemplateSource = templateDAO.TemplateSource,
				UpdateDate = templateDAO.UpdateDate,
				Type = templateDAO.Type
			};
		}

		/// <summary>
		/// Only the listed fields are set. Foreign keys and parent links on child rows are not
		/// carried over, so children are reached only through the parent's lists.
		/// </summary>
		public static NotaryRecord ToNotaryRecord(this NotaryRecordDAO notoryRecordDAO)
		{
			if (notoryRecordDAO == null)
			{
				return null;
			}
			
			
			// RecordType adds 1 to the stored int, undoing the -1 in the NotaryRecordDAO
			// constructor: a stored 0 becomes the enum value 1.
			return new NotaryRecord
			{
				ClientName = notoryRecordDAO.ClientName,
				Id = notoryRecordDAO.Id,
				CloseRecordDate = notoryRecordDAO.CloseRecordDate,
				CreationDate = notoryRecordDAO.CreationDate,
				CustomerApproval = notoryRecordDAO?.CustomerApproval?.Select(x => ToCustomerApproval(x))?.ToList(),
				AdditinalNotoryDocuments = notoryRecordDAO?.AdditinalNotaryDocuments?.Select(x => ToAdditinalNotoryDocument(x))?.ToList(),
				Fee = notoryRecordDAO.Fee,
				Copies = notoryRecordDAO.Copies,
				InternalNotoryNumber = notoryRecordDAO.InternalNotoryNumber,
				RecordType = (D.NotaryDataType)notoryRecordDAO.RecordType + 1,
				Remark = notoryRecordDAO.Remark,
				Status = notoryRecordDAO.Status,
				TemplateId = notoryRecordDAO.TemplateId,
				TemplateName = notoryRecordDAO.TemplateName,
				EventType = notoryRecordDAO.EventType,
				WillDate = notoryRecordDAO.WillDate,
                WillNumber = notoryRecordDAO?.WillNumber
            };
		}

		/// <summary>
		/// Rebuilds the stamp and signature placements from their prefixed columns. The
		/// NotroyProfileType and ProfileImagesType columns have no counterpart here and are
		/// dropped.
		/// </summary>
		public static SigningProfile ToSigningProfile(this SigningProfileDAO signingProfileDAO)
		{
			if (signingProfileDAO == null)
			{
				return null;
			}
			
			return new SigningProfile
			{
				Id = signingProfileDAO.Id,

				ProfileName = signingProfileDAO.ProfileName,
				SignatureImage = new StampOrSigImageSizeLocationAndPaging
				{
					Height = signingProfileDAO.SignatureHeight,
					Left = signingProfileDAO.SignatureLeft,
					PageSigningType = signingProfileDAO.SignaturePageSigningType,
					PageNumbers = signingProfileDAO.SignaturePagesNumbers,
					Top = signingProfileDAO.SignatureTop,
					Width = signingProfileDAO.SignatureWidth
				},

				StampImage = new StampOrSigImageSizeLocationAndPaging
				{
					Height = signingProfileDAO.StampHeight,
					Left = signingProfileDAO.StampLeft,
					PageSigningType = signingProfileDAO.StampPageSigningType,
					PageNumbers = signingProfileDAO.StampPagesNumbers,
					Top = signingProfileDAO.StampTop,
					Width = signingProfileDAO.StampWidth
				}
			};
		}

		/// <summary>
		/// Copies Id, Title and Type; the owning record key is dropped.
		/// </summary>
		public static AdditionalNotaryDocument ToAdditinalNotoryDocument(this AdditionalNotaryDocumentDAO additionalNotaryDocumentDAO)
		{
			if (additionalNotaryDocumentDAO == null)
			{
				return null;
			}

			return new AdditionalNotaryDocument
			{
				Id = additionalNotaryDocumentDAO.Id,
				Title = additionalNotaryDocumentDAO.Title,
				Type = additionalNotaryDocumentDAO.Type
			};
		}

		/// <summary>
		/// Its files are converted through ToCustomerApprovalFiles; NorotyRecordID and the parent
		/// record are not copied.
		/// </summary>
		public static CustomerApproval ToCustomerApproval(this CustomerApprovalDAO customerApprovalDAO)
		{
			if (customerApprovalDAO == null)
			{
				return null;
			}

			return new CustomerApproval
			{
				CustomerApprovalFiles = customerApprovalDAO?.CustomerApprovalFiles?.Select(x => ToCustomerApprovalFiles(x))?.ToList(),
				FirstName = customerApprovalDAO.FirstName,
				Id = customerApprovalDAO.Id,
				InternalCustomerIndex = customerApprovalDAO.InternalCustomerIndex,
				LastName = customerApprovalDAO.LastName,
				PersonalId = customerApprovalDAO.PersonalId,
				SigningType = customerApprovalDAO.SigningType,
				IdType = customerApprovalDAO.IdType
			};
		}

		/// <summary>
		/// Despite the plural name, converts a single file row, copying only Id and Title.
		/// </summary>
		public static CustomerApprovalFile ToCustomerApprovalFiles(this CustomerApprovalFileDAO customerApprovalFileDAO)
		{
			if (customerApprovalFileDAO == null)
			{
				return null;
			}

			return new CustomerApprovalFile
			{
				Id = customerApprovalFileDAO.Id,
				Title = customerApprovalFileDAO.Title
			};
		}
	}
}
