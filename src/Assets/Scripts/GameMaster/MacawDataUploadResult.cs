// Result upload of the AS (after-service) page; only its empty request is made.
public class MacawDataUploadResult
{
	/// <summary>
	/// This type has no members, so a request built from it carries no fields.
	/// </summary>
	public class MacawDataUploadResultReuestDTO
	{
	}
}
