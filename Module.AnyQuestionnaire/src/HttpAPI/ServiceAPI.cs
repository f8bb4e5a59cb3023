using System.Net;
using System.Threading.Tasks;
using Core.Http;

namespace Module.AnyQuestionnaire.HttpAPI
{
    public static class ServiceAPI
    {
        /// <summary>
        /// Where answers are posted; a test points it at a server on this machine.
        /// </summary>
        public static string SubmitUrl { get; set; } = "https://survey.example/api/survey/submit";

        /// <summary>
        /// Posts the JSON payload; true only when the server answers 200.
        /// </summary>
        public static Task<bool> Submit(string json)
        {
            return Task.Run(() =>
            {
                var request = new HttpReqNetClient(SubmitUrl, "POST");
                request.AddHead("Content-Type", "application/json");
                return request.GetHttpResponse(json)?.ResponseCode == HttpStatusCode.OK;
            });
        }
    }
}
