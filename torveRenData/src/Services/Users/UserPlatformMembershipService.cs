/*
 * Manages a user's digital membership contract. It decides eligibility from a feature flag and
 * user attributes, prefills the signing form and renders the contract preview text. On signing it
 * builds PDF attachments, stores them with the membership record and emails them. Contracts are
 * Word templates whose merge fields take the form data; they are converted to PDF, and the main
 * contract gets a fixed PDF body appended. Per-device data-sharing authorizations or revocations
 * are built the same way, both at signing and later through ReconfigDeviceShareData, which reuses
 * the form data stored at signing.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.OutgoingEmail;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Email;
using MongoDB.Bson;

namespace _torveRen.Data.Services.Users;

public class UserPlatformMembershipService : _torveRen.Data.Services.Abstraction.Users.IUserPlatformMembershipService
{
	/// <summary>
	/// Key read from the feature flag store; the membership flow is on only when its value is
	/// "true" in any letter case.
	/// </summary>
	private const string FeatureFlagEnabled = "USER_PLATFORM_MEMBERSHIP_ENABLED";
	private readonly Interfaces.User.IUser _userPrx;
	private readonly Interfaces.User.IUserAddress _userAddressProxy;
	private readonly Interfaces.User.IUserTelephone _userTelephoneProxy;
	private readonly Interfaces.Device.IDevice _devicePrx;
	private readonly Interfaces.General.IFeatureFlag _featureFlagPrx;
	private readonly IDeviceManagerService _deviceManagerService;
	private readonly Interfaces.User.IUserPlatformMembership _proxy;

	public UserPlatformMembershipService(
		Interfaces.User.IUserPlatformMembership proxy,
		Interfaces.User.IUser userPrx,
		Interfaces.User.IUserAddress userAddressProxy,
		Interfaces.User.IUserTelephone userTelephoneProxy,
		Interfaces.Device.IDevice devicePrx,
		Interfaces.General.IFeatureFlag featureFlagPrx,
		IDeviceManagerService deviceManagerService)
	{
		_proxy = proxy;
		_userPrx = userPrx;
		_userAddressProxy = userAddressProxy;
		_userTelephoneProxy = userTelephoneProxy;
		_devicePrx = devicePrx;
		_featureFlagPrx = featureFlagPrx;
		_deviceManagerService = deviceManagerService;
	}

	public bool IsEligible(User user)
	{
		if (user is null) return false;
		// A missing flag or flag value yields null, which fails the comparison, so eligibility
		// defaults to off.
		if (_featureFlagPrx.Get(FeatureFlagEnabled)?.Flag?.ToUpper() != "TRUE") return false;
		// All three conditions must hold: a master user, Portuguese language, and a Rendavio
		// client user.
		if (!user.IsMasterUser || user.Language != EnumLanguage.PT_BR || !user.IsRendavioClientUser) return false;
		return true;
	}

	public void ReconfigDeviceShareData(User user, Company company, ObjectId deviceId, bool allow)
	{
		// Reads the form data saved at signing, so this expects the user to already have a
		// membership record.
		var info = Get(user.ID).Input;
		var device = _devicePrx.Get(deviceId.ToString());

		var att = CreateDigitalContractShareData(user, info, device, allow);
		var atts = new List<UserPlatformMembershipAttachment>();
		atts.Add(att);
		// Stores the single new authorization or revocation document for this device.
		_proxy.DigitalContractShareDataChange(att);

		// Only enabling a share grants the signal privilege, and it goes to the device's owner,
		// which the code does not require to be the acting user.
		if (allow)
		{
			_deviceManagerService.CreateRendavioSignalPrivilege(device.ID_User.ToString(), device);
		}

		// The same PDF attachment goes to both the client email and the admin email.
		var emailAtts = atts.Select(ConvertToEmailAttachment).ToArray();
		Sender.SendUserPlatformMembershipReconfigDeviceShareDataToClient(user, company, device, att, allow, emailAtts);
		Sender.SendUserPlatformMembershipReconfigDeviceShareDataToAdm(user, company, device, att, allow, emailAtts);
	}

	public bool HasSigned(User user)
	{
		// An ineligible user counts as not signed even when a stored record exists, for example
		// after the feature flag is turned off.
		if (!IsEligible(user)) return false;
		return _proxy.Exists(user.ID);
	}

	public _torveRen.Common.Domain.UserPlatformMembership Get(ObjectId userId)
	{
		return _proxy.GetByUserId(userId);
	}

	public List<UserPlatformMembershipAttachment> GetAttachments(ObjectId userId)
	{
		// Devices are loaded once and matched in memory to each stored contract by device ID.
		var devices = _devicePrx.GetAll(userId.ToString());
		var attachments = _proxy.GetDevicesContracts(userId);
		attachments.ForEach(a =>
		{
			var device = devices.FirstOrDefault(d => d.ID == a.DeviceId);
			// Contracts whose device is not among the user's devices keep their Display as loaded.
			if (device is null) return;
			// For example, a device named Truck 1 with serial 123 shows as "Truck 1 (123)".
			a.Display = $"{device.Name} ({device.SerialNumber})";
		});
		return attachments;
	}

	public UserPlatformMembershipAttachment GetContract(ObjectId userId)
	{
		return _proxy.GetContract(userId);
	}

	public UserPlatformMembershipAttachment GetDeviceContract(ObjectId userId, ObjectId deviceId)
	{
		return _proxy.GetDeviceContract(userId, deviceId);
	}

	/// <summary>
	/// Returns prefilled form data only when the user must still sign: null when the user is
	/// ineligible or already has a membership record.
	/// </summary>
	public UserPlatformMembershipInfo? GetUserPlatformMembershipInfoIfRequireAssign(User user)
	{
		if (!IsEligible(user)) return null;
		if (_proxy.Exists(user.ID)) return null;
		return GetUserPlatformMembershipInfo(user);
	}

	public UserPlatformMembershipInfo GetUserPlatformMembershipInfo(User user)
	{
		// Only the first home number and the first mobile number that are non-empty are used, and
		// only the first address; when one is missing, its fields stay null. Nationality, address
		// number, complement and document issuer are not prefilled, and civil state starts empty.
		var telephones = _userTelephoneProxy.GetAll(user.ID_String);
		var address = _userAddressProxy.GetAll(user.ID_String).FirstOrDefault();
		var inputMem = new UserPlatformMembershipInfo
		{
			FullName = user.Name,
			CivilState = string.Empty,
			Rg = user.Document2,
			Cpf = user.Document,
			Phone = telephones.FirstOrDefault(p => p.Type == EnumTelephoneType.HOME.ToInt() && !string.IsNullOrEmpty(p.Number))?.Number,
			Cellphone = telephones.FirstOrDefault(p => p.Type == EnumTelephoneType.MOBILE.ToInt() && !string.IsNullOrEmpty(p.Number))?.Number,
			Email = user.Email,
			AddressPostcode = address?.Postcode,
			AddressState = address?.State,
			AddressCity = address?.City,
			AddressStreet = address?.Street,
			AddressNeighborhood = address?.Neighborhood
		};
		return inputMem;
	}

	public string RegistreBegin(UserPlatformMembershipInfo info)
	{
		// Loads the embedded text template and fills its Portuguese placeholders for on-screen
		// review before signing.
		var body = TemplateManager.GetEmbeddedFile("DigitalContractPersonRendavio");

		// string.Replace removes a placeholder when the value is null, so unfilled fields appear
		// blank. City and state are replaced as one "{{Cidade}}/{{UF}}" token, so the template
		// must keep them together in that form.
		body = body
			.Replace("{{Nome do Cliente}}", info.FullName)
			.Replace("{{Nacionalidade}}", info.Nationality?.ToUpper())
			.Replace("{{Estado Civil}}", info.CivilState)
			.Replace("{{Logradouro}}", info.AddressStreet)
			.Replace("{{Nº}}", info.AddressNumber)
			.Replace("{{Complemento}}", info.AddressComplement)
			.Replace("{{Bairro}}", info.AddressNeighborhood)
			.Replace("{{Cidade}}/{{UF}}", $"{info.AddressCity}/{info.AddressState}")
			.Replace("{{CEP}}", info.AddressPostcode)
			.Replace("{{CPF}}", info.Cpf)
			.Replace("{{RG}}", info.Rg)
			.Replace("{{Órgão Certificador}}", info.RgExpedidor)
			;

		return body;
	}

	public void RegistreEnd(User user, Company company, UserPlatformMembershipInfo info)
	{
		// An email edited on the form overwrites the stored user email before the contract emails
		// go out.
		if (user.Email != info.Email)
		{
			_userPrx.UpdateEmail(user.ID_String, info.Email);
		}

		var attachments = new List<UserPlatformMembershipAttachment>();
		// The main contract is always the first attachment; share authorizations follow, one per
		// device.
		attachments.Add(CreateDigitalContractPersonRendavio(info));

		if (info.ShareDeviceData == true)
		{
			// The status filter is a one-element array holding the enum's default value.
			_devicePrx.GetAllByUser(user.ID_String, new EnumDeviceStatus[1], false).ForEach(device =>
			{
				attachments.Add(CreateDigitalContractShareData(user, info, device, allow: true));
			});
		}

		var att = new UserPlatformMembership
		{
			UserId = user.ID,
			WhenUtc = DateTimeUtil.ToUtc(DateTimeUtil.Now),
			Input = info
		};
		// The membership and all attachments are stored before any email is sent, so a failure
		// while sending leaves the signature recorded.
		_proxy.Insert(att, attachments);

		var emailAtts = attachments.Select(ConvertToEmailAttachment).ToArray();
		Sender.SendUserPlatformMembershipRegistreToClient(user, company, info, emailAtts);
		Sender.SendUserPlatformMembershipRegistreToAdm(user, company, info, emailAtts);
		// The notification email carries no attachments.
		Sender.SendUserPlatformMembershipRegistreNotification(user, company, info);
	}

	/// <summary>
	/// Converts a .docx attachment to PDF in place: the same object is returned with new content,
	/// MIME type and extension, so Contrato_Telemetria_[Name].docx becomes
	/// Contrato_Telemetria_[Name].pdf.
	/// </summary>
	private static UserPlatformMembershipAttachment InternalConvertToPdf(UserPlatformMembershipAttachment att)
	{
		GemBox.Document.ComponentInfo.SetLicense("FREE-LIMITED-KEY");
		var fileFormat = new GemBox.Document.DocxLoadOptions();
		var document = GemBox.Document.DocumentModel.Load(new System.IO.MemoryStream(att.Content), fileFormat);
		var stream = new System.IO.MemoryStream();
		document.Save(stream, new GemBox.Document.PdfSaveOptions());
		stream.Position = 0;
		att.Name = Path.ChangeExtension(att.Name, "pdf");
		att.MimeType = "application/pdf";
		att.Content = stream.ToArray();
		return att;
	}

	private static UserPlatformMembershipAttachment CreateDigitalContractPersonRendavio(UserPlatformMembershipInfo info)
	{
		using var templateHeaderStream = new MemoryStream();
		// The template bytes are copied into a writable stream so the package can be opened for
		// editing without touching the embedded resource.
		templateHeaderStream.Write(TemplateManager.GetByteArrayFromEmbeddedFile("DigitalContractPersonRendavioHeader", TemplateManager.EnumAssemblyFileType.Docx, "_torveRen.Common.Templates"));
		using var templateHeader = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(templateHeaderStream, true);
		templateHeader.ReplaceMergeField("FullName", info.FullName);
		templateHeader.ReplaceMergeField("Nationality", info.Nationality);
		templateHeader.ReplaceMergeField("CivilState", info.CivilState);
		templateHeader.ReplaceMergeField("AddressStreet", info.AddressStreet);
		templateHeader.ReplaceMergeField("AddressNumber", info.AddressNumber);
		templateHeader.ReplaceMergeField("AddressComplement", info.AddressComplement);
		templateHeader.ReplaceMergeField("AddressNeighborhood", info.AddressNeighborhood);
		templateHeader.ReplaceMergeField("AddressCity", info.AddressCity);
		templateHeader.ReplaceMergeField("AddressState", info.AddressState);
		templateHeader.ReplaceMergeField("AddressPostcode", info.AddressPostcode);
		templateHeader.ReplaceMergeField("Cpf", info.Cpf);
		templateHeader.ReplaceMergeField("Rg", info.Rg);
		templateHeader.ReplaceMergeField("RgExpedidor", info.RgExpedidor);
		// Date and time fields are filled at build time, so they record when the document was
		// generated.
		templateHeader.ReplaceMergeField("Today", DateTime.Today.ToString("dd/MM/yyyy"));
		templateHeader.ReplaceMergeField("Time", DateTimeUtil.Now.ToString("HH:mm:ss"));
		templateHeader.ReplaceMergeField("Now", DateTimeUtil.Now.ToString("dd/MM/yyyy HH:mm:ss"));
		using var docHeaderStream = new MemoryStream();
		// The filled package is cloned into a separate stream whose bytes become the attachment
		// content.
		templateHeader.Clone(docHeaderStream);
		templateHeader.Save();
		// The header attachment carries no user or device ID, unlike the share documents.
		var attHeaders = new UserPlatformMembershipAttachment
		{
			Type = UserPlatformMembershipAttachment.EType.CONTRACT,
			WhenUtc = DateTimeUtil.ToUtc(DateTimeUtil.Now),
			Name = $"Contrato_Telemetria_[{info.FullName}].docx",
			MimeType = "application/docx",
			Content = docHeaderStream.ToArray()
		};
		var attHeadersPdf = InternalConvertToPdf(attHeaders);
		// The fixed contract body is already a PDF; it is appended after the converted header
		// pages, so the result is the header first, then the body.
		var bytesContent = TemplateManager.GetByteArrayFromEmbeddedFile("DigitalContractPersonRendavioContent", TemplateManager.EnumAssemblyFileType.Pdf, "_torveRen.Common.Templates");
		attHeadersPdf.Content = ConcatAndAddContent([attHeadersPdf.Content, bytesContent]);
		return attHeadersPdf;
	}

	private static UserPlatformMembershipAttachment CreateDigitalContractShareData(User user, UserPlatformMembershipInfo info, Device device, bool allow)
	{
		using var templateStream = new MemoryStream();
		// The allow flag picks the template, the file name prefix and the attachment type
		// together.
		templateStream.Write(TemplateManager.GetByteArrayFromEmbeddedFile(allow ? "DigitalContractEnableShareData" : "DigitalContractDisableShareData", TemplateManager.EnumAssemblyFileType.Docx, "_torveRen.Common.Templates"));
		using var template = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(templateStream, true);
		template.ReplaceMergeField("FullName", info.FullName);
		template.ReplaceMergeField("Nationality", info.Nationality);
		template.ReplaceMergeField("CivilState", info.CivilState);
		template.ReplaceMergeField("AddressStreet", info.AddressStreet);
		template.ReplaceMergeField("AddressNumber", info.AddressNumber);
		template.ReplaceMergeField("AddressComplement", info.AddressComplement);
		template.ReplaceMergeField("AddressNeighborhood", info.AddressNeighborhood);
		template.ReplaceMergeField("AddressCity", info.AddressCity);
		template.ReplaceMergeField("AddressState", info.AddressState);
		template.ReplaceMergeField("AddressPostcode", info.AddressPostcode);
		template.ReplaceMergeField("Cpf", info.Cpf);
		template.ReplaceMergeField("Rg", info.Rg);
		template.ReplaceMergeField("RgExpedidor", info.RgExpedidor);
		// The template's serial number field receives the device chassis value, which also goes
		// into the file name.
		template.ReplaceMergeField("SerialNumber", device.Chassi);
		template.ReplaceMergeField("Today", DateTime.Today.ToString("dd/MM/yyyy"));
		template.ReplaceMergeField("Time", DateTimeUtil.Now.ToString("HH:mm:ss"));
		template.ReplaceMergeField("Now", DateTimeUtil.Now.ToString("dd/MM/yyyy HH:mm:ss"));
		// The main part is saved and the filled package cloned into its own stream, as for the
		// contract header: the template's stream gets the changes only when its package is closed.
		template.MainDocumentPart.Document.Save();
		using var documentStream = new MemoryStream();
		template.Clone(documentStream);
		var fileName = allow ? "Autorização" : "Revogação_Autorização";
		var fileType = allow ? UserPlatformMembershipAttachment.EType.MACHINE_DATA_SHARE_ENABLED : UserPlatformMembershipAttachment.EType.MACHINE_DATA_SHARE_DISABLED;
		// With allow true and chassis ABC, the name is Autorização_[Name]_[ABC].docx, which the
		// conversion turns into .pdf.
		var attHeaders = new UserPlatformMembershipAttachment
		{
			UserId = user.ID,
			DeviceId = device.ID,
			Type = fileType,
			WhenUtc = DateTimeUtil.ToUtc(DateTimeUtil.Now),
			Name = $"{fileName}_[{info.FullName}]_[{device.Chassi}].docx",
			MimeType = "application/docx",
			Content = documentStream.ToArray()
		};
		var attHeadersPdf = InternalConvertToPdf(attHeaders);
		return attHeadersPdf;
	}

	/// <summary>
	/// Merges PDFs by copying every page of each input in list order; iText numbers pages from 1.
	/// </summary>
	private static byte[] ConcatAndAddContent(List<byte[]> pdfByteContent)
	{
		using var ms = new MemoryStream();
		using var document = new iTextSharp.text.Document();
		using var pdfSmartCopy = new iTextSharp.text.pdf.PdfSmartCopy(document, ms);
		document.Open();
		foreach (var p in pdfByteContent)
		{
			using var reader = new iTextSharp.text.pdf.PdfReader(p);
			for (var page = 1; page <= reader.NumberOfPages; page++)
				pdfSmartCopy.AddPage(pdfSmartCopy.GetImportedPage(reader, page));
		}
		// Closing the document finishes writing the merged PDF into the stream, so it must come
		// before the bytes are read.
		document.Close();
		return ms.ToArray();
	}

	private static EmailMessage.EmailAttachment ConvertToEmailAttachment(UserPlatformMembershipAttachment att)
	{
		return new EmailMessage.EmailAttachment
		{
			Content = att.Content,
			MimeType = att.MimeType,
			Name = att.Name
		};
	}
}
