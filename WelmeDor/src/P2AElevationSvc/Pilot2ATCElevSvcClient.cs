namespace WelmeDor.P2AElevationSvc {
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class Pilot2ATCElevSvcClient : System.ServiceModel.ClientBase<IPilot2ATCElevSvc>, IPilot2ATCElevSvc {
        
        public Pilot2ATCElevSvcClient() {
        }
        
        public Pilot2ATCElevSvcClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public Pilot2ATCElevSvcClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Pilot2ATCElevSvcClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Pilot2ATCElevSvcClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public float GetElevationMeters(double Lat, double Lon) {
            return base.Channel.GetElevationMeters(Lat, Lon);
        }
        
        public System.Threading.Tasks.Task<float> GetElevationMetersAsync(double Lat, double Lon) {
            return base.Channel.GetElevationMetersAsync(Lat, Lon);
        }
        
        public float GetElevationFeet(double Lat, double Lon) {
            return base.Channel.GetElevationFeet(Lat, Lon);
        }
        
        public System.Threading.Tasks.Task<float> GetElevationFeetAsync(double Lat, double Lon) {
            return base.Channel.GetElevationFeetAsync(Lat, Lon);
        }
        
        public float GetMaxElevationAlongPathMeters(double StartLat, double StartLon, double EndLat, double endLon, float PathWidthNM, float SampleIncrNM) {
            return base.Channel.GetMaxElevationAlongPathMeters(StartLat, StartLon, EndLat, endLon, PathWidthNM, SampleIncrNM);
        }
        
        public System.Threading.Tasks.Task<float> GetMaxElevationAlongPathMetersAsync(double StartLat, double StartLon, double EndLat, double endLon, float PathWidthNM, float SampleIncrNM) {
            return base.Channel.GetMaxElevationAlongPathMetersAsync(StartLat, StartLon, EndLat, endLon, PathWidthNM, SampleIncrNM);
        }
        
        public float GetMaxElevationAlongPathFeet(double StartLat, double StartLon, double EndLat, double endLon, float PathWidthNM, float SampleIncrNM) {
            return base.Channel.GetMaxElevationAlongPathFeet(StartLat, StartLon, EndLat, endLon, PathWidthNM, SampleIncrNM);
        }
        
        public System.Threading.Tasks.Task<float> GetMaxElevationAlongPathFeetAsync(double StartLat, double StartLon, double EndLat, double endLon, float PathWidthNM, float SampleIncrNM) {
            return base.Channel.GetMaxElevationAlongPathFeetAsync(StartLat, StartLon, EndLat, endLon, PathWidthNM, SampleIncrNM);
        }
        
        public float[] GetElevationsAlongPathFeet(double StartLat, double StartLon, double EndLat, double endLon, float SampleIncrNM) {
            return base.Channel.GetElevationsAlongPathFeet(StartLat, StartLon, EndLat, endLon, SampleIncrNM);
        }
        
        public System.Threading.Tasks.Task<float[]> GetElevationsAlongPathFeetAsync(double StartLat, double StartLon, double EndLat, double endLon, float SampleIncrNM) {
            return base.Channel.GetElevationsAlongPathFeetAsync(StartLat, StartLon, EndLat, endLon, SampleIncrNM);
        }
        
        public float[] GetElevationsAlongPathMeters(double StartLat, double StartLon, double EndLat, double endLon, float SampleIncrNM) {
            return base.Channel.GetElevationsAlongPathMeters(StartLat, StartLon, EndLat, endLon, SampleIncrNM);
        }
        
        public System.Threading.Tasks.Task<float[]> GetElevationsAlongPathMetersAsync(double StartLat, double StartLon, double EndLat, double endLon, float SampleIncrNM) {
            return base.Channel.GetElevationsAlongPathMetersAsync(StartLat, StartLon, EndLat, endLon, SampleIncrNM);
        }
        
        public float FindDistanceToElevationAlongPathFeet(double StartLat, double StartLon, double EndLat, double endLon, int TargetElevationFt, float PathWidthNM, float SampleIncrNM) {
            return base.Channel.FindDistanceToElevationAlongPathFeet(StartLat, StartLon, EndLat, endLon, TargetElevationFt, PathWidthNM, SampleIncrNM);
        }
        
        public System.Threading.Tasks.Task<float> FindDistanceToElevationAlongPathFeetAsync(double StartLat, double StartLon, double EndLat, double endLon, int TargetElevationFt, float PathWidthNM, float SampleIncrNM) {
            return base.Channel.FindDistanceToElevationAlongPathFeetAsync(StartLat, StartLon, EndLat, endLon, TargetElevationFt, PathWidthNM, SampleIncrNM);
        }
        
        public float FindDistanceToElevationAlongPathMeters(double StartLat, double StartLon, double EndLat, double endLon, int TargetElevationMeters, float PathWidthNM, float SampleIncrNM) {
            return base.Channel.FindDistanceToElevationAlongPathMeters(StartLat, StartLon, EndLat, endLon, TargetElevationMeters, PathWidthNM, SampleIncrNM);
        }
        
        public System.Threading.Tasks.Task<float> FindDistanceToElevationAlongPathMetersAsync(double StartLat, double StartLon, double EndLat, double endLon, int TargetElevationMeters, float PathWidthNM, float SampleIncrNM) {
            return base.Channel.FindDistanceToElevationAlongPathMetersAsync(StartLat, StartLon, EndLat, endLon, TargetElevationMeters, PathWidthNM, SampleIncrNM);
        }
        
        public string GetText() {
            return base.Channel.GetText();
        }
        
        public System.Threading.Tasks.Task<string> GetTextAsync() {
            return base.Channel.GetTextAsync();
        }
    }
}
