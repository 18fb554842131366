/*
 * Table row for a signing profile. It flattens the domain model's two placements, stamp and
 * signature, into Stamp- and Signature-prefixed columns holding page numbers text, page signing
 * type, position and size. DAOExtension.ToSigningProfile rebuilds the two objects from these
 * columns.
 */
using Common.Enums;
using Common.Models;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DAL.DAOs
{
	[Table("SigningProfile")]
	public class SigningProfileDAO
	{
		public SigningProfileDAO()
		{
			
		}

	    public SigningProfileDAO(SigningProfile signingProfile)
	    {
	        ProfileName = signingProfile.ProfileName;
	        // Both type columns get fixed values whatever the input holds, and ToSigningProfile
	        // does not read them back.
	        NotroyProfileType = 0;
	        ProfileImagesType = 3;

	        // StampImage and SignatureImage must both be non-null, or this constructor throws a
	        // NullReferenceException.
	        StampPagesNumbers = signingProfile.StampImage.PageNumbers;
	        StampPageSigningType = signingProfile.StampImage.PageSigningType;
	        StampTop = signingProfile.StampImage.Top;
	        StampLeft = signingProfile.StampImage.Left;
	        StampWidth = signingProfile.StampImage.Width;
	        StampHeight = signingProfile.StampImage.Height;

	        SignaturePagesNumbers = signingProfile.SignatureImage.PageNumbers;
	        SignaturePageSigningType = signingProfile.SignatureImage.PageSigningType;
	        SignatureTop = signingProfile.SignatureImage.Top;
	        SignatureLeft = signingProfile.SignatureImage.Left;
	        SignatureWidth = signingProfile.SignatureImage.Width;
	        SignatureHeight = signingProfile.SignatureImage.Height;
	    }

	    /// <summary>
	    /// Not set by the constructor, though ToSigningProfile copies it back out.
	    /// </summary>
	    public Guid Id { get; set; }

		public string ProfileName { get; set; }

		public int NotroyProfileType { get; set; }

		public int ProfileImagesType { get; set; }

		public string StampPagesNumbers { get; set; }
		public SignatureLocationType StampPageSigningType { get; set; }
		public double StampTop { get; set; }
		public double StampLeft { get; set; }
		public double StampWidth { get; set; }
		public double StampHeight { get; set; }

		public string SignaturePagesNumbers { get; set; }
		public SignatureLocationType SignaturePageSigningType { get; set; }
		public double SignatureTop { get; set; }
		public double SignatureLeft { get; set; }
		public double SignatureWidth { get; set; }
		public double SignatureHeight { get; set; }
	} 
}
