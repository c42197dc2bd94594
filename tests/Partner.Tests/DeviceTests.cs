using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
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
            // A port of 0 reads the current servers' port at launch, so phones launched after
            // StartServersWith use the new servers.
            _phones.Add(new Phone(home ?? _home, port == 0 ? _servers.Port : port));
            return _phones[_phones.Count - 1];
        }

        protected List<string> Requests(int from = 0)
        {
            return _servers.Requests.Skip(from).Select(r => r.Key).ToList();
        }

        protected void Eventually(Func<bool> condition, string what)
        {
            // Up to 200 checks 100 ms apart, about 20 s; the condition then runs once more for the
            // assert, so it must bear repeated calls.
            for (var i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition(), what + ": " + string.Join("\n", Requests()));
        }

        /// <summary>The servers start again with the partner's data as changed.</summary>
        protected void StartServersWith(Action<XElement> change)
        {
            // The data always comes from the base file, so changes from earlier calls never
            // accumulate.
            var data = XElement.Load(Data);
            change(data);
            var file = Path.Combine(_home, "partner.xml");
            data.Save(file);
            _servers.Stop();
            _servers = StandIn.Start(0, file);
        }

        /// <summary>Waits until the app has sent nothing for a second; the count of the requests then.</summary>
        protected int Quiet()
        {
            // This always waits at least a second and has no time limit.
            for (var last = -1; last != _servers.Requests.Count; Thread.Sleep(1000))
            {
                last = _servers.Requests.Count;
            }
            return _servers.Requests.Count;
        }

        /// <summary>Waits until no dialog (the loading indicator) covers the screen.</summary>
        protected void WaitForNoDialog(Phone phone)
        {
            var screen = phone.Do("screen");
            // A line starting with "dialog" marks the dialog; the first line is the activity.
            for (var i = 0; i < 200 && screen.Contains("\ndialog"); i++)
            {
                Thread.Sleep(100);
                screen = phone.Do("screen");
            }
            Assert.DoesNotContain("\ndialog", screen);
        }

        /// <summary>Taps the card on the main screen until it opens its screen (its data comes with the background sync).</summary>
        protected void Open(Phone phone, string card, string screen)
        {
            Eventually(() =>
            {
                var shown = phone.Do("screen");
                // The card is tapped only on the main screen, so the tap is not repeated once its
                // screen has opened.
                if (shown.StartsWith("MainScreenActivity"))
                {
                    phone.Do("tap \"" + card + "\"");
                }
                return shown.StartsWith(screen);
            }, card);
        }

        public void Dispose()
        {
            // The phones are closed before the servers stop.
            _phones.ForEach(phone => phone.Dispose());
            _servers.Stop();
            Directory.Delete(_home, true);
        }
    }
}
