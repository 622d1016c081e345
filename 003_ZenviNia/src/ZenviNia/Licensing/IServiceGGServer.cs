namespace ZenviNia.GGWebServer
{
	/// <summary>The licence server's service contract, as its generated client (ServiceGGServerClient) calls it.</summary>
	[System.ServiceModel.ServiceContract(ConfigurationName = "ZenviNia.GGWebServer.IServiceGGServer")]
	public interface IServiceGGServer
	{
		[System.ServiceModel.OperationContract]
		string LicenseRequest(string client, string xmlString, string appName, string userName);
		[System.ServiceModel.OperationContract]
		string SignScript(string client, string xmlString, string userName);
	}
}
