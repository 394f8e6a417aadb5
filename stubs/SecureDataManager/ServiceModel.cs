// Stand-in for the secure-forms service's DTO assembly (SecureDataManager, not served): the requests and answers that 074 BatchActions sends, with the members it uses.
using SecureDataManager.Security;
using ServiceStack;

namespace SecureDataManager.ServiceModel;

/// <summary>The employees of the mandate named by the API key, with their encrypted forms.</summary>
public class GetEmployeesWithActivityFromMandate : IReturn<List<MandateEmployee>>
{
	public string ApiKey { get; set; }
}

public class GetEmployeesIdsFromMandate : IReturn<List<string>>
{
	public string ApiKey { get; set; }
}

/// <summary>Stores new employees; the answer holds each one as stored.</summary>
public class AddEmployeesToMandate : IReturn<List<MandateEmployee>>
{
	public string ApiKey { get; set; }
	public List<EmployeeSecureData> Employees { get; set; }
}

/// <summary>Replaces the encrypted payload of known employees; their keys stay.</summary>
public class UpdateEmployeesSecureData : IReturnVoid
{
	public string ApiKey { get; set; }
	public List<EmployeeSecureData> Employees { get; set; }
}

public class RemoveEmployeesFromMandate : IReturnVoid
{
	public string ApiKey { get; set; }
	public List<long> LegacyEmployeeIds { get; set; }
}

/// <summary>What the manager needs to re-encrypt each employee's form.</summary>
public class GetManagerDecryptionKitForEmployees : IReturn<List<ManagerDecryptionKit>>
{
	public string ApiKey { get; set; }
	public List<long> EmployeeIds { get; set; }
}

public class EmployeeSecureData
{
	public string UrlId { get; set; }
	public long LegacyEmployeeId { get; set; }
	public SecureFormDataObject SecureFormData { get; set; }
}

public class MandateEmployee
{
	public long CustomerId { get; set; }
	public long MandateId { get; set; }
	public long LegacyEmployeeId { get; set; }
	public string UrlId { get; set; }
	public SecureFormDataObject SecuredFormData { get; set; }
}

/// <summary>The master key as wrapped for the manager, and the MD5 of the stored payload.</summary>
public class ManagerDecryptionKit
{
	public long LegacyEmployeeId { get; set; }
	public byte[] EncryptedMasterKey { get; set; }
	public byte[] ManagerIv { get; set; }
	public byte[] MasterIv { get; set; }
	public string PayloadMD5 { get; set; }
}
