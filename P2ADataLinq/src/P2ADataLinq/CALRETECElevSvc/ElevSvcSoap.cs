namespace P2ADataLinq.CALRETECElevSvc {
    
    
    /// <summary>
    /// Provides ElevSvc web service
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CALRETECElevSvc.ElevSvcSoap")]
    public interface ElevSvcSoap {
        
        // CODEGEN: Generating message contract since the wrapper name (HelloWorldRequest) of message HelloWorldRequest
        // does not match the default value (HelloWorld)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/HelloWorld", ReplyAction="*")]
        HelloWorldResponse HelloWorld(HelloWorldRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/HelloWorld", ReplyAction="*")]
        System.Threading.Tasks.Task<HelloWorldResponse> HelloWorldAsync(HelloWorldRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetElevationFeet", ReplyAction="*")]
        float GetElevationFeet(double Lat, double Lon);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetElevationFeet", ReplyAction="*")]
        System.Threading.Tasks.Task<float> GetElevationFeetAsync(double Lat, double Lon);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/FindDistanceToElevationAlongPathFeet", ReplyAction="*")]
        float FindDistanceToElevationAlongPathFeet(double StartLat, double StartLon, double EndLat, double endLon, int TargetElevationFt, float PathWidthNM, float SampleIncrNM);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/FindDistanceToElevationAlongPathFeet", ReplyAction="*")]
        System.Threading.Tasks.Task<float> FindDistanceToElevationAlongPathFeetAsync(double StartLat, double StartLon, double EndLat, double endLon, int TargetElevationFt, float PathWidthNM, float SampleIncrNM);
        
        // CODEGEN: Generating message contract since the wrapper name (GetElevationsAlongPathFeetRequest) of message GetElevationsAlongPathFeetRequest
        // does not match the default value (GetElevationsAlongPathFeet)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetElevationsAlongPathFeet", ReplyAction="*")]
        GetElevationsAlongPathFeetResponse GetElevationsAlongPathFeet(GetElevationsAlongPathFeetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetElevationsAlongPathFeet", ReplyAction="*")]
        System.Threading.Tasks.Task<GetElevationsAlongPathFeetResponse> GetElevationsAlongPathFeetAsync(GetElevationsAlongPathFeetRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetMaxElevationAlongPathFeet", ReplyAction="*")]
        float GetMaxElevationAlongPathFeet(double StartLat, double StartLon, double EndLat, double endLon, float PathWidthNM, float SampleIncrNM);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetMaxElevationAlongPathFeet", ReplyAction="*")]
        System.Threading.Tasks.Task<float> GetMaxElevationAlongPathFeetAsync(double StartLat, double StartLon, double EndLat, double endLon, float PathWidthNM, float SampleIncrNM);
        
        // CODEGEN: Generating message contract since the wrapper name (GetTextRequest) of message GetTextRequest
        // does not match the default value (GetText)
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetText", ReplyAction="*")]
        GetTextResponse GetText(GetTextRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetText", ReplyAction="*")]
        System.Threading.Tasks.Task<GetTextResponse> GetTextAsync(GetTextRequest request);
    }
}
