using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Servers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Partner.Tests
{
    /// <summary>
    /// Each test runs the servers stand-in here and the app on the device (one test at a time: each starts its own device).
    /// </summary>
    public abstract class DeviceTests : IDisposable
    {
        protected static readonly string Data = Path.Combine(AppContext.BaseDirectory, "partner.xml");
        protected readonly string _home = Directory.CreateTempSubdirectory("partner-home-").FullName;
        protected readonly List<Phone> _phones = new List<Phone>();
        protected StandIn _servers = StandIn.Start(0, Data);

        protected Phone Launch(int port = 0, string home = null)
        {
            _phones.Add(new Phone(home ?? _home, port == 0 ? _servers.Port : port));
            return _phones[_phones.Count - 1];
        }

        protected List<string> Requests(int from = 0)
        {
            return _servers.Requests.Skip(from).Select(r => r.Key).ToList();
        }

        protected void Eventually(Func<bool> condition, string what)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition(), what + ": " + string.Join("\n", Requests()));
        }

        public void Dispose()
        {
            _phones.ForEach(phone => phone.Dispose());
            _servers.Stop();
            Directory.Delete(_home, true);
        }
    }
}
