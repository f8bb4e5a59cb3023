using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Core.Json;
using Module.AnyQuestionnaire.HttpAPI;
using Module.AnyQuestionnaire.Model;
using Xunit;

namespace Tests
{
    /// <summary>Survey (004): its embedded survey files and the answer upload.</summary>
    public class QuestionnaireTests
    {
        // As QuestionnaireViewModel.LoadQuestion reads them.
        private static question[] Load(string lang)
        {
            var assembly = typeof(question).Assembly;
            var name = assembly.GetManifestResourceNames().First(p => p.EndsWith($"Survey-{lang}.json"));
            using var reader = new StreamReader(assembly.GetManifestResourceStream(name));
            return calriVioJsonConvert.DeserializeObjectList<question>(reader.ReadToEnd()).ToArray();
        }

        [Fact]
        public void SurveysMatchAndSkipsStayInsideTheSurvey()
        {
            var en = Load("en");
            var ch = Load("ch");
            // Answers are sent by position, so both languages must have the same shape.
            Assert.Equal(en.Select(q => q.answers.Count), ch.Select(q => q.answers.Count));
            Assert.Single(en.Last().answers);
            for (int i = 0; i < en.Length - 1; i++)
                Assert.All(en[i].answers, a => Assert.True(i + 1 + (a.next ?? 0) < en.Length));
        }

        [Fact]
        public async Task SubmitPostsThePayloadAndTellsTheOutcome()
        {
            string body = null;
            var status = 200;
            using var server = new LocalServer(c =>
            {
                body = c.Request.HttpMethod + " " + new StreamReader(c.Request.InputStream).ReadToEnd();
                c.Response.StatusCode = status;
            });
            ServiceAPI.SubmitUrl = server.Url;
            var payload = calriVioJsonConvert.SerializeObject(new questionsendmodel { answer = "[{\"user\":\"hi\"}]", lang = "en", topic = "survey" });

            Assert.True(await ServiceAPI.Submit(payload));
            Assert.Equal("POST " + payload, body);
            status = 500;
            Assert.False(await ServiceAPI.Submit(payload));
            server.Stop();
            Assert.False(await ServiceAPI.Submit(payload));
        }
    }
}
