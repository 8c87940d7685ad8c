using System.Collections.Generic;

namespace FitmentDesk
{
    public class ApiResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public Dictionary<string, object> Data { get; set; }
        public string RateLimitRemaining { get; set; }
        public string RateLimitLimit { get; set; }
        public bool IsDemoMode { get; set; }
        public long ResponseTimeMs { get; set; }
    }
}
