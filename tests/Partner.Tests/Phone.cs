using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Servers;
using Xunit;

namespace Partner.Tests
{
    /// <summary>
    /// The device stand-in (Device.dll) as a child process with its own HOME and the proxy settings, driven by its typed
    /// commands; an answer that reports a failure ("! ...") fails the test, with the end of the app's log.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private readonly Process _device;
        private readonly StringBuilder _log = new StringBuilder();
        private readonly Timer _watchdog;

        public Phone(string home, int proxyPort)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Device.dll"))
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            start.Environment["HOME"] = home;
            start.Environment["http_proxy"] = start.Environment["https_proxy"] = "http://127.0.0.1:" + proxyPort;
            // The device's TLS checks use the certificate file copied beside the tests, not the
            // system store.
            start.Environment["SSL_CERT_FILE"] = Path.Combine(AppContext.BaseDirectory, "best2pay.pem");
            _device = Process.Start(start);
            // The error lines arrive on another thread, so they are appended under the same lock
            // that Log reads under.
            _device.ErrorDataReceived += (sender, args) => { lock (_log) _log.AppendLine(args.Data); };
            _device.BeginErrorReadLine();
            // One-shot, 120 seconds after start: a hung device is killed, so Read hits the end of
            // the stream and fails instead of blocking forever.
            _watchdog = new Timer(_ => _device.Kill(), null, 120000, Timeout.Infinite);
            // This takes in the first prompt, so the first Do reads the answer to its own command.
            Read();
        }

        public string Log
        {
            get { lock (_log) return _log.ToString(); }
        }

        /// <summary>The log's last 4000 characters.</summary>
        private string Tail
        {
            get { var log = Log; return log.Substring(Math.Max(0, log.Length - 4000)); }
        }

        public string Do(string command)
        {
            _device.StandardInput.WriteLine(command);
            var answer = Read();
            // An answer starting "! " is the device's failure report; the last 4000 log characters
            // go into the message.
            Assert.False(answer.StartsWith("! "), command + ": " + answer + "\n..." + Tail);
            return answer;
        }

        public string Wait(string text, int seconds = 20)
        {
            // The device waits up to the given seconds (20 by default) for the text and answers
            // with the screen.
            return Do("wait " + text + " " + seconds);
        }

        /// <summary>
        /// The first launch of the partner's app: the language and the city, the club card's phone with the SMS code the
        /// servers sent (after a wrong one, if given), no promo code, the welcome messages, the main screen. Returns the screens it waited for.
        /// </summary>
        public string FirstLaunch(StandIn servers, string language = "English", string city = "Moscow", string wrongCode = null)
        {
            var screens = FirstLaunchToThePromoCode(servers, language, city, wrongCode);
            // This declines the promo code question.
            Do("answer negative");
            return screens + FirstLaunchFromThePromoCode();
        }

        /// <summary>The first launch up to the question for a promo code.</summary>
        public string FirstLaunchToThePromoCode(StandIn servers, string language = "English", string city = "Moscow", string wrongCode = null)
        {
            return FirstLaunchThroughTheSmsCode(servers, language, city, wrongCode) + Wait("message_text_field");
        }

        /// <summary>The first launch up to the club card's SMS code sent.</summary>
        public string FirstLaunchThroughTheSmsCode(StandIn servers, string language = "English", string city = "Moscow", string wrongCode = null)
        {
            var screens = Wait("Choose your language");
            Do("answer " + language);
            screens += Wait("Choose your city");
            Do("answer " + city);
            return screens + ClubCard(servers, wrongCode);
        }

        /// <summary>The club card's phone, then the SMS code the servers sent (after a wrong one and a call to support, if given).</summary>
        public string ClubCard(StandIn servers, string wrongCode = null)
        {
            var screens = Wait("phone_input");
            Do("type phone_input +7 999 000-00-01");
            Do("tap long_accent_button");
            Wait("sms_code_input");
            if (wrongCode != null)
            {
                Do("type sms_code_input " + wrongCode);
                Do("tap long_accent_button");
                screens += Wait("Wrong code");
                Do("answer positive");
                Do("tap ts_call_link");
                screens += Wait("android.intent.action.DIAL");
            }
            // The last SMS code the servers sent is the valid one, since a wrong attempt comes
            // first; with no code sent, index -1 throws.
            Do("type sms_code_input " + servers.SmsCodes[servers.SmsCodes.Count - 1].Value);
            Do("tap long_accent_button");
            return screens;
        }

        /// <summary>The first launch after the question for a promo code: the welcome messages, the main screen.</summary>
        public string FirstLaunchFromThePromoCode()
        {
            Wait("Welcome to Coffee House!");
            Do("answer positive");
            Wait("New: breakfast until 11");
            Do("answer negative");
            return Wait("MainScreenActivity");
        }

        private string Read()
        {
            var answer = new StringBuilder();
            // The answer ends at a "> " prompt that is either the whole text so far or follows a
            // newline. A "> " inside a line does not end it. The prompt is cut from the result.
            while (answer.Length < 2 || answer[answer.Length - 2] != '>' || answer[answer.Length - 1] != ' ' ||
                   answer.Length > 2 && answer[answer.Length - 3] != '\n')
            {
                var c = _device.StandardOutput.Read();
                // Read gives -1 once the device has ended, including after a watchdog kill.
                Assert.True(c >= 0, "The device has ended: " + answer + "\n..." + Tail);
                answer.Append((char)c);
            }
            return answer.ToString(0, answer.Length - 2);
        }

        public void Dispose()
        {
            // Disposing the watchdog first keeps it from firing on a process already being killed.
            _watchdog.Dispose();
            if (!_device.HasExited)
            {
                _device.Kill();
            }
            // This waits so the process has fully ended before the test moves on.
            _device.WaitForExit();
        }
    }
}
