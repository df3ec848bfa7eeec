using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Host;
using Xunit;
namespace TorleLin.Tests
{
    [Collection("App")]
    public class ZzH7Debug
    {
        sealed class Obs<T> : IObserver<T> { public Action<T> A; public void OnCompleted() {} public void OnError(Exception e) {} public void OnNext(T v) => A(v); }
        [Fact]
        public void Trace()
        {
            var log = "/tmp/h7/trace.txt";
            File.WriteAllText(log, "start\n");
            DiagnosticListener.AllListeners.Subscribe(new Obs<DiagnosticListener> { A = l => { if (l.Name == "HttpHandlerDiagnosticListener") l.Subscribe(new Obs<KeyValuePair<string, object>> { A = e => {
                if (e.Key.EndsWith("HttpRequestOut.Start") || e.Key.EndsWith("HttpRequestOut.Stop")) { var r = e.Value.GetType().GetProperty("Request")?.GetValue(e.Value); File.AppendAllText(log, e.Key + " " + (r as System.Net.Http.HttpRequestMessage)?.RequestUri + "\n"); } } }); } });
            Phone.Start();
            Phone.SignIn("pat.jones@example.com", "Passw0rd!");
            Phone.Answer("No");
            File.AppendAllText(log, "idle? " + Platform.IsIdle + "\n");
        }
    }
}
