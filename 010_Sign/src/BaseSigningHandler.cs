/*
 * Provides the shared steps for placing visible signature fields on a PDF and then signing each
 * field with a smart-card certificate. A derived class loads the PDF into the IPdf handler and
 * calls AddSignatureFieldsToPdf or AddSignatureFieldsToPdfNew. That call expands each requested
 * image into per-page fields and saves the document. The caller then passes the saved bytes
 * through InternalSign once per field. InternalSign picks a token driver through GetDriverName,
 * which probes slots through CSign, and lets IPDFSign build the signature while ISign produces the
 * CMS inside a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using Common.Models.PDFFields;
using CTHashSigner;
using CTInterfaces;

namespace Sign
{
	public abstract class BaseSigningHandler
	{

		protected readonly IPdf _pdfHandler;
		/// <summary>
		/// Maps each certificate provider to the driver DLL that is probed for slots and passed as
		/// the credential driver. Enumerating this dictionary also sets the fallback probe order in
		/// GetDriverName.
		/// </summary>
		protected readonly Dictionary<CertificateProvider, string> _providerToDllName;
		protected readonly IPDFSign _pdfSigner;
		protected readonly IImage _image;
		protected readonly ISign _iSign;
		protected readonly CSign _CSign;
		protected readonly ILogs _logs;

		public BaseSigningHandler(IPdf pdfHandler, IPDFSign pdfSigner, IImage image, ISign iSign, ILogs logs)
		{
			_pdfHandler = pdfHandler;
			_pdfSigner = pdfSigner;
			_image = image;
			_iSign = iSign;
			_CSign = new CSign();
			_logs = logs;

			_providerToDllName = new Dictionary<CertificateProvider, string>
			{
				[CertificateProvider.Athena] = "athenaCSP.dll",
				[CertificateProvider.Gemalto] = "eTokenMD.dll",
				[CertificateProvider.None] = "etpkcs11.dll",
				[CertificateProvider.NXP] = "asepkcs.dll",
			};
		}

		/// <summary>
		/// Signs one field, found by signature.Name in file, and returns the signed PDF bytes. The
		/// field must already be placed in the document by one of the AddSignatureFields methods.
		/// </summary>
		protected byte[] InternalSign(byte[] file, X509Certificate2 certificate, string pinCode, SignatureImageField signature)
		{
			// _image is shared across calls, so it must be set to this field's image before the
			// appearance references it.
			_image.SetImage(signature.Image);
			PDF_VIS_SIG_APPEARANCE pdf_VIS_SIG_APPEARANCE = new PDF_VIS_SIG_APPEARANCE
			{
				Visibility = PDF_SIG_VISIBILITY.PDF_SIG_VISIBLE,
				Image = _image,
				AddSignatureDescription = false,
				SignerName = certificate.Subject
			};
			PDF_SIG_METADATA pdf_SIG_METADATA = new PDF_SIG_METADATA
			{
				Reason = "VelladexTrust",
				Location = "Israel",
				Contact = "contact@signer.example",
				Certification = PDF_CERTIFICATION_LEVEL.PDF_NOT_CERTIFICATION
			};
			PDF_SIG_CONTEXT pdf_SIG_CONTEXT = new PDF_SIG_CONTEXT
			{
				FieldGeneration = PDF_FIELD_USE.PDF_FIELD_DEMAND,
				FieldName = signature.Name,
				PDF = file
			};
			List<SLOT_DATA> slotDataList;
			// Fills slotDataList as well as choosing the driver. The first slot's label selects
			// the token, and a fixed label is used when no slot was found.
			string driverName = GetDriverName(certificate, out slotDataList);
			CERT_DATA cert_Data = new CERT_DATA
			{
				SignCert = certificate,
				CertChain = new X509Certificate2[1]
				{
					certificate
				}
			};
			CRED_DATA cred = new CRED_DATA
			{
				Driver = driverName,
				Label = slotDataList.FirstOrDefault() != null ? slotDataList.FirstOrDefault().Label : "Velladex",
				SlotFind = SLOT_FIND_BY.BY_SLOT_DESCRIPTION,
				PIN = pinCode
			};
			SIGN_DATA sign_Data = new SIGN_DATA
			{
				DigestAlg = CTDigestAlg.CTDigestAlgSha256,
				RsaSigMode = RsaSigMode.RSA_SIG_MODE_RAW
			};
			// SignDirect passes a SHA-256 hash to the delegate, which signs it on the token
			// through ISign.SignCMS and returns the CMS. On success the result is read from the
			// context's PDF property, not from file.
			CTResult cTResult = _pdfSigner.SignDirect(CTDigestAlg.CTDigestAlgSha256, cert_Data, pdf_VIS_SIG_APPEARANCE, pdf_SIG_METADATA, pdf_SIG_CONTEXT, delegate (byte[] hash)
			{
				var (signResult, cms) = _iSign.SignCMS(cred, cert_Data, sign_Data, null, hash);
				return new SignHashResult(signResult, cms);
			});
			if (cTResult == CTResult.CTR_OK)
			{
				return pdf_SIG_CONTEXT.PDF;
			}
			// Any result other than CTR_OK becomes a general Exception that carries the result
			// code.
			throw new Exception($"Failed to sign PDD , [{cTResult}]");
		}

		/// <summary>
		/// Chooses the driver DLL for the certificate's key. The provider name comes from the CSP
		/// container when the private key is an RSACryptoServiceProvider, and is empty otherwise. A
		/// name containing eToken maps to Gemalto, one starting with Athena maps to Athena, and
		/// anything else maps to None; an empty name therefore selects etpkcs11.dll. If that DLL
		/// has no slots, every mapped DLL is tried and the first with slots wins. If none has
		/// slots, the first choice is still returned with an empty list.
		/// </summary>
		protected string GetDriverName(X509Certificate2 cert, out List<SLOT_DATA> slotDataList)
		{
			string providerName = (cert.PrivateKey as System.Security.Cryptography.RSACryptoServiceProvider)?.CspKeyContainerInfo.ProviderName ?? string.Empty;
			_logs.Debug("Selected signing driver provider name " + providerName);
			CertificateProvider key = (providerName.Contains("eToken") ? CertificateProvider.Gemalto : (providerName.StartsWith("Athena") ? CertificateProvider.Athena : CertificateProvider.None));
			string dll = _providerToDllName[key];
			if (!tryGetSlot(dll, out slotDataList))
			{
				foreach (KeyValuePair<CertificateProvider, string> item in _providerToDllName)
				{
					try
					{
						if (tryGetSlot(item.Value, out slotDataList))
						{
							dll = item.Value;
							break;
						}
					}
					catch (Exception ex)
					{
						_logs.Error("Make sure that smart card drivers are installed...", ex);
					}
				}
			}
			return dll;
		}


		/// <summary>
		/// Expands each requested signature into one field per target page, places all fields
		/// through SetFieldsBounds and returns the saved PDF. signatureFields receives the new
		/// fields so the caller can sign them one by one. Each name is sig_ plus the last eight
		/// characters of a new GUID string.
		/// </summary>
		protected byte[] AddSignatureFieldsToPdf(List<(SignatureImageField sig, StampOrSigImageSizeLocationAndPaging sigLoc)> signatures, out List<SignatureImageField> signatureFields)
		{
			int pages = _pdfHandler.GetPages();
			signatureFields = new List<SignatureImageField>();
			// The page map is built before the checks below, so an unparsable page list throws
			// before any image or size error.
			Dictionary<SignatureImageField, List<int>> pdfImageFieldsByPagingType = buildPdfImageFieldsByPagingType(signatures, pages);
			for (int i = 0; i < signatures.Count; i++)
			{
				if (signatures[i].sig.Image == null || signatures[i].sig.Image.Length == 0)
				{
					throw new ArgumentNullException("signature.Image");
				}

				if (signatures[i].sig.Width <= 0 || signatures[i].sig.Height <= 0)
				{
					throw new ArgumentException("signature.Height and signature.Width should be positive numbers");
				}

				foreach (int item in pdfImageFieldsByPagingType[signatures[i].sig])
				{
					signatureFields.Add(new SignatureImageField()
					{
						Page = item,
						Name = "sig_" + Guid.NewGuid().ToString().Substring(28),
						X = signatures[i].sig.X,
						Y = signatures[i].sig.Y,
						Width = signatures[i].sig.Width,
						Height = signatures[i].sig.Height,
						Image = signatures[i].sig.Image
					});
				}
			}

			_pdfHandler.SetFieldsBounds(signatureFields);
			return _pdfHandler.Save();
		}

		/// <summary>
		/// Variant for fields that already carry their own page and page size. Each input yields at
		/// most one field, and none when its Page falls outside 1..page count.
		/// </summary>
		protected byte[] AddSignatureFieldsToPdfNew(List<SignatureImageField> signatures, out List<SignatureImageField> signatureFields)
		{
			int pages = _pdfHandler.GetPages();
			signatureFields = new List<SignatureImageField>();
			Dictionary<SignatureImageField, List<(int Page, int PageWidth, int PageHeight)>> pdfImageFieldsByPagingType = buildPdfImageFieldsByPagingTypeNew(signatures, pages);

			// Reads the first entry, so an empty list throws ArgumentOutOfRangeException here.
			double imagesPageWidth = signatures[0].PageWidth;
			double imagesPageHeight = signatures[0].PageHeight;

			for (int i = 0; i < signatures.Count; i++)
			{
				if (signatures[i].Image == null || signatures[i].Image.Length == 0)
				{
					throw new ArgumentNullException("signature.Image cannot be null");
				}

				if (signatures[i].Width <= 0 || signatures[i].Height <= 0)
				{
					throw new ArgumentException("signature.Height and signature.Width should be positive numbers");
				}

				foreach (var item in pdfImageFieldsByPagingType[signatures[i]])
				{
					SignatureImageField signature = new SignatureImageField()
					{
						Page = item.Page,
						PageWidth = item.PageWidth,
						PageHeight = item.PageHeight,
						Name = "sig_" + Guid.NewGuid().ToString().Substring(28),
						X = signatures[i].X,
						Y = signatures[i].Y,
						Width = signatures[i].Width,
						Height = signatures[i].Height,
						Image = signatures[i].Image
					};
					signatureFields.Add(signature);
				}
			}

			_pdfHandler.SetFieldsBounds(signatureFields);
			return _pdfHandler.Save();
		}

		/// <summary>
		/// Maps each input to a one-element list holding its page and its page size truncated to
		/// int. When the page is outside 1..pageCount it gets an empty list; for example, Page 5 in
		/// a 3-page document yields no field.
		/// </summary>
		private Dictionary<SignatureImageField, List<(int Page, int PageWidth, int PageHeight)>> buildPdfImageFieldsByPagingTypeNew(List<SignatureImageField> imagesOnPage, int pageCount)
		{
			Dictionary<SignatureImageField, List<(int Page, int PageWidth, int PageHeight)>> result =
				new Dictionary<SignatureImageField, List<(int Page, int PageWidth, int PageHeight)>>();

			foreach (var item in imagesOnPage)
			{
				result.Add(item, new List<(int Page, int PageWidth, int PageHeight)>());

				for (int pageNumber = 1; pageNumber <= pageCount; pageNumber++)
				{
					if (item.Page == pageNumber)
					{
						result[item].Add((item.Page, (int)item.PageWidth, (int)item.PageHeight));
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Maps each requested signature to its 1-based target pages according to PageSigningType.
		/// For a 4-page document: FirstPage gives [1], AllPages gives [1,2,3,4], LastPage gives [4]
		/// and FirstAndLastPages gives [1,4]. A 1-page document gives [1,1] for FirstAndLastPages,
		/// which means two fields on page 1. Any other type uses the field's own Page.
		/// </summary>
		private Dictionary<SignatureImageField, List<int>> buildPdfImageFieldsByPagingType(List<(SignatureImageField, StampOrSigImageSizeLocationAndPaging)> imagesOnPage, int pageCount)
		{
			Dictionary<SignatureImageField, List<int>> dictionary = new Dictionary<SignatureImageField, List<int>>();
			foreach (var item in imagesOnPage)
			{
				dictionary.Add(item.Item1, new List<int>());
				switch (item.Item2.PageSigningType)
				{
					case SignatureLocationType.FirstPage:
						dictionary[item.Item1].Add(1);
						break;
					case SignatureLocationType.AllPages:
						{
							for (int i = 1; i <= pageCount; i++)
							{
								dictionary[item.Item1].Add(i);
							}
							break;
						}
					case SignatureLocationType.LastPage:
						dictionary[item.Item1].Add(pageCount);
						break;
					case SignatureLocationType.SelectedPages:
						if (!string.IsNullOrWhiteSpace(item.Item2.PageNumbers))
						{
							// Parses a comma-separated list. With 4 pages, " 2, 5,2 " gives [2]: 5
							// exceeds the count and the repeated 2 is skipped. A blank list yields
							// no pages. A non-integer entry throws, with an inner exception
							// carrying the message in Hebrew.
							string[] array = item.Item2.PageNumbers.Split(',');
							foreach (string text in array)
							{
								if (!int.TryParse(text.Trim(), out var result))
								{
									throw new InvalidOperationException("Page [" + text.Trim() + "] is not valid int", new InvalidOperationException("עמוד [" + text.Trim() + "] לא עמוד חוקי"));
								}

								if (result <= pageCount && dictionary[item.Item1].FirstOrDefault((int x) => x == result) == 0)
								{
									dictionary[item.Item1].Add(result);
								}
							}
						}

						break;
					case SignatureLocationType.FirstAndLastPages:
						dictionary[item.Item1].Add(1);
						dictionary[item.Item1].Add(pageCount);
						break;
					default:
						dictionary[item.Item1].Add(item.Item1.Page);
						break;
				}
			}

			return dictionary;
		}

		/// <summary>
		/// Asks CSign for the slots behind dll and returns true only when at least one slot is
		/// found. On an exception (which is logged) or an empty result, slotDataList is reset to a
		/// new empty list, so callers always get a non-null list.
		/// </summary>
		private bool tryGetSlot(string dll, out List<SLOT_DATA> slotDataList)
		{
			try
			{
				_CSign.GetSlots(dll, out slotDataList);
				if (slotDataList.Count > 0)
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				_logs.Error("Make sure that smart card drivers installed...", ex);
			}

			slotDataList = new List<SLOT_DATA>();
			return false;
		}
	}
}
