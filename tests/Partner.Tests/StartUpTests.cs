/*
 * Goes through the app's start as the user meets it, from a first launch to later launches, and
 * checks what the servers recorded. It covers registration, SMS and promo codes, a queued message,
 * the slideshow, a new registration after the servers forget the client, the main screen from the
 * cache, the image cache, logs, minimize and resume, and losing the connection. Several tests stop
 * the servers and start new ones on the same port with the same Data. Others dispose _phones[0],
 * the phone of the first launch, before launching again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Servers;
using Xunit;

namespace Partner.Tests
{
    /// <summary>
    /// The start-up jobs (issue 8) as the user meets them: each test runs the servers stand-in here and the app on the device.
    /// </summary>
    public sealed class StartUpTests : DeviceTests
    {
        [Fact]
        public void FirstLaunchRegistersWithTheChosenLanguageAndCityAndShowsTheMainScreen()
        {
            var screens = Launch().FirstLaunch(_servers, "Русский", "Saint Petersburg");
            // The progress reading sits just above each question, so 30% must show with the
            // language question and 40% with the city question.
            Assert.Contains("ProgressBar  30%\ndialog  \"Choose your language\"", screens);
            Assert.Contains("ProgressBar  40%\ndialog  \"Choose your city\"", screens);
            // The Russian choice must already rename the navigation label within the first launch.
            // Language 2 and city 2 must both be stored on the single client.
            Assert.Contains("tvNavigationTechsupport  TextView  \"Поддержка\"", screens);
            Assert.Equal(new[] { 2, 2 }, _servers.Clients.Select(c => new[] { c.LanguageId, c.CityId }).Single());
            Assert.Contains(Requests(), r => r.EndsWith("/register"));
        }

        [Fact]
        public void AWrongSmsCodeIsRefusedCallSupportDialsSupportAndTheRightCodeRegistersTheClubCard()
        {
            // 0000 is typed before the code the servers sent. ClubCard then taps the call link, so
            // the screens hold both the refusal and the dial intent for the support number.
            var screens = Launch().FirstLaunch(_servers, wrongCode: "0000");
            Assert.Contains("dialog\n  \"Wrong code\"", screens);
            Assert.Contains("other app  android.intent.action.DIAL  tel:+74950000001", screens);
            Assert.True(_servers.Clients.Single().ExternalAuthorized);
        }

        [Fact]
        public void AWrongPromoCodeIsAskedAgainAndTheRightOneGivesItsPoints()
        {
            var phone = Launch();
            phone.FirstLaunchToThePromoCode(_servers);
            // 1234 is refused and asked for again. 2024 is accepted, and its 100 points must show
            // both on the main screen and in the client record.
            phone.Do("type message_text_field 1234");
            phone.Do("answer positive");
            phone.Wait("No such promo code");
            phone.Do("type message_text_field 2024");
            phone.Do("answer positive");
            phone.FirstLaunchFromThePromoCode();
            phone.Wait("points_action  TextView  \"100\"");
            Assert.Equal(100, _servers.Clients.Single().Points);
        }

        /// <summary>A server message that expires while it waits for the main screen is dropped, and the next one shows.</summary>
        [Fact]
        public void AServerMessageThatExpiredInTheQueueGivesWayToTheNextOne()
        {
            // AddFirst puts this message ahead of the others in the queue. Its expiration
            // timestamp of 1 is long past when the main screen appears, so the first launch must
            // never show its text. FirstLaunch still reaches the welcome message behind it.
            StartServersWith(data => data.Element("sync").Element("messages").AddFirst(new XElement("message", new XAttribute("type", "text-only"),
                new XAttribute("id", 3), new XAttribute("expiration-timestamp", 1), new XElement("text", "Happy new year"))));
            Assert.DoesNotContain("Happy new year", Launch().FirstLaunch(_servers));
        }

        [Fact]
        public void WithTheSlideshowFeatureAFirstLaunchPassesTheWelcomeSlidesToTheMainScreen()
        {
            StartServersWith(data => data.Element("sync").Element("features").Add(new XElement("feature", "welcome-screen-slideshow")));
            var phone = Launch();
            // Answering no to the promo code leads into the slideshow here, instead of straight to
            // the welcome messages.
            phone.FirstLaunchToThePromoCode(_servers);
            phone.Do("answer negative");
            Assert.Contains("ivSlide  ImageView  @drawable/welcome_slide_1", phone.Wait("SlideshowActivity"));
            // Two taps move from the first slide to the third. A third tap leaves the slideshow,
            // and the welcome messages follow.
            phone.Do("tap long_accent_button");
            phone.Do("tap long_accent_button");
            Assert.Contains("@drawable/welcome_slide_3", phone.Do("screen"));
            phone.Do("tap long_accent_button");
            phone.FirstLaunchFromThePromoCode();
        }

        [Fact]
        public void WhenTheServerNoLongerKnowsTheClientTheNextLaunchRegistersAgain()
        {
            Launch().FirstLaunch(_servers);
            // The first phone is ended before the servers restart, so the second launch finds the
            // data the first one left.
            _phones[0].Dispose();
            var port = _servers.Port;
            _servers.Stop();
            // New servers on the same port with the original Data know no clients. The next start
            // therefore has to register again and stops at the club card's phone.
            _servers = StandIn.Start(port, Data);
            Launch().Wait("phone_input");
            Assert.Contains(Requests(), r => r.EndsWith("/register"));
        }

        [Fact]
        public void NextLaunchShowsTheMainScreenFromTheCacheThenSyncsAndItsRestoreScreenCallsSupport()
        {
            Launch().FirstLaunch(_servers);
            _phones[0].Dispose();
            // seen is the request count before the second launch, so Requests(seen) holds only
            // that launch's requests. A sync must come, but no register, get-partner-info or
            // get-i18n call, since the main screen came from the cache.
            var seen = _servers.Requests.Count;
            var phone = Launch();
            Assert.Contains("\"Bonus card: 5% back in points\"", phone.Wait("MainScreenActivity"));
            Eventually(() => Requests(seen).Any(r => r.EndsWith("/sync")), "a sync");
            Assert.DoesNotContain(Requests(seen), r => r.EndsWith("/register") || r.EndsWith("/get-partner-info") || r.EndsWith("/get-i18n"));
            phone.Do("tap tvNavigationSettings");
            phone.Do("tap tvSettingsRestorePoints");
            // The first forget leads to the e-mail restore and the second to restore with support,
            // whose button dials the support number.
            phone.Do("tap btnQuestionsForget");
            phone.Wait("Restore by e-mail");
            phone.Do("tap btnQuestionsForget");
            phone.Wait("Restore with support");
            phone.Do("tap long_accent_button");
            phone.Wait("other app  android.intent.action.DIAL  tel:+74950000001");
        }

        [Fact]
        public void TheBackgroundSyncAppliesTheBonusCardPendingToThePoints()
        {
            var phone = Launch();
            // Points start at 0. A 500 sum on the 5% bonus card gives 500 × 0.05 = 25, which the
            // background sync must bring to both the main screen and the client record.
            Assert.Contains("points_action  TextView  \"0\"", phone.FirstLaunch(_servers));
            phone.Do("tap \"Bonus card: 5% back in points\"");
            phone.Wait("SumInputActivity");
            phone.Do("type sum_input 500");
            phone.Do("tap long_accent_button");
            phone.Wait("The code works once");
            phone.Do("answer positive");
            phone.Do("tap long_accent_button");
            phone.Wait("points_action  TextView  \"25\"");
            Assert.Equal(25, _servers.Clients.Single().Points);
        }

        [Fact]
        public void WithTheServersUnreachableTheMessageShowsAndTryAgainRestartsTheLoading()
        {
            // The port is kept so that new servers can start on it while the app shows its
            // connection message.
            var port = _servers.Port;
            _servers.Stop();
            var phone = Launch(port);
            Assert.Contains("[positive] \"OK\"", phone.Wait("An internet connection is required to continue"));
            _servers = StandIn.Start(port, Data);
            // Answering positive restarts the loading, so the whole first launch follows from the
            // language question.
            phone.Do("answer positive");
            Assert.Contains("\"Bonus card: 5% back in points\"", phone.FirstLaunch(_servers));
        }

        [Fact]
        public void ImagesAreDownloadedIntoTheCacheAndTheNextLaunchLoadsThemFromIt()
        {
            Assert.Contains("ivCardImage  ImageView  [image 1x1]", Launch().FirstLaunch(_servers));
            Func<string[]> cached = () => Directory.GetFiles(_home, "image_*", SearchOption.AllDirectories);
            Func<string> state = () => cached().Length + " " + Requests().Count;
            // Polls every second until the count of cached image files and of requests is the same
            // on two reads in a row. The downloads are then settled before the cache is checked.
            for (var last = ""; last != state(); Thread.Sleep(1000))
            {
                last = state();
            }
            var images = Requests().Where(r => r.StartsWith("GET http://img")).ToList();
            // Take a request ending in /cards/x.png?v=2: Split('?') drops the query, and the last
            // path part, x.png, must end the name of a cached image_ file after an underscore.
            Assert.All(images, image => Assert.Contains(cached(), file => file.EndsWith("_" + image.Split('?')[0].Split('/').Last())));
            _phones[0].Dispose();
            var seen = _servers.Requests.Count;
            Assert.Contains("ivCardImage  ImageView  [image 1x1]", Launch().Wait("MainScreenActivity"));
            Eventually(() => Requests(seen).Any(r => r.EndsWith("/sync")), "a sync");
            // Waiting for the sync gives the second launch time to fetch. None of its requests
            // after seen may repeat an image request of the first launch.
            Assert.DoesNotContain(Requests(seen), images.Contains);
        }

        [Fact]
        public void TheAppsLogsAreSentToTheServer()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            // Only the first line of each message in the log requests is kept. Every such line
            // must appear in what the device wrote to its standard error, which Phone.Log
            // collects.
            Func<IEnumerable<string>> records = () => _servers.Requests.Where(r => r.Key.EndsWith("/log")).SelectMany(r => r.Value.Descendants("message"))
                .Select(message => message.Value.Split('\n')[0]);
            Eventually(() => records().Any(), "a log with records");
            Assert.All(records(), record => Assert.Contains(record, phone.Log));
        }

        [Fact]
        public void MinimizeAndResumePingAndSyncAndBackOnTheLoadingScreenClosesTheApp()
        {
            var phone = Launch();
            phone.FirstLaunch(_servers);
            phone.Do("minimize");
            // While minimized, the device reports a line starting with a parenthesis rather than
            // an activity name.
            Assert.StartsWith("(", phone.Do("screen"));
            var seen = _servers.Requests.Count;
            phone.Do("resume");
            Assert.StartsWith("MainScreenActivity", phone.Do("screen"));
            Eventually(() => Requests(seen).Any(r => r.Contains("/ping?")) && Requests(seen).Any(r => r.EndsWith("/sync")), "a ping and a sync");
            // Port 0 takes a free port, and nothing ever accepts on this listener. The second app,
            // using it as its proxy, stays on the loading screen.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            // A fresh home keeps this app's files apart from the first phone's. The crashlogs it
            // leaves can be found there and are deleted with the folder.
            var home = Directory.CreateTempSubdirectory("partner-home-").FullName;
            var loading = Launch(((IPEndPoint)silent.LocalEndpoint).Port, home);
            Assert.StartsWith("StartActivity", loading.Do("screen"));
            loading.Do("back");
            Assert.StartsWith("(", loading.Do("screen"));
            // A file named crashlogs must exist under that home once back has closed the app on
            // the loading screen.
            Assert.NotEmpty(Directory.GetFiles(home, "crashlogs", SearchOption.AllDirectories));
            silent.Stop();
            Directory.Delete(home, true);
        }
    }
}
