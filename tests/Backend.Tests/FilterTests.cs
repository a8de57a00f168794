/*
 * Checks the global error handling: an action that throws answers HTTP 500 with a fixed JSON
 * envelope and writes a Fatal log entry.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    public class FilterTests
    {
        [Fact]
        public void An_action_that_throws_answers_500_and_is_logged()
        {
            // An empty string body is what makes GetOrder throw here.
            var answer = Send("api/Order/GetOrder", new StringContent(""));
            Assert.Equal(HttpStatusCode.InternalServerError, answer.StatusCode);
            Assert.Equal("{\"Code\":500,\"Message\":\"Service Error!\",\"Result\":null,\"Total\":0}", answer.Content.ReadAsStringAsync().Result);

            // The log is one file per day under Log/Fatal beside the test binaries, so today's
            // file is read.
            var log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "Fatal", DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            Assert.Contains("服务器内部异常", File.ReadAllText(log));
        }
    }
}
