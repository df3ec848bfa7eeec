// Stand-in for the insurer's account backend: an in-memory ASP.NET Core minimal API, seeded from data.json, that serves
// the token call and every route of IAccountProviderApi under /MyAccountServices/, the agent and repair-shop finders,
// and the payment and roadside pages the app opens. Restarting resets its state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TorleLin.Contracts.MyAccount;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.Contracts.MyAccount.Registration;

namespace Backend
{
    public class Insured { public string Name { get; set; } public string Email { get; set; } public DateTime? DateOfBirth { get; set; } }
    public class Eft { public string Routing { get; set; } public string Account { get; set; } public string Type { get; set; } public string Day { get; set; } }
    public class Place { public string Name { get; set; } public string AddressLine1 { get; set; } public string AddressLine2 { get; set; } public string PhoneNumber { get; set; } public string WebsiteUrl { get; set; } public double Latitude { get; set; } public double Longitude { get; set; } }

    /// <summary>A policy: its summary as the app reads it, who is insured (an insured with an Email is registered), and its per-policy data.</summary>
    public class Policy
    {
        public bool IsCommercial { get; set; }
        public List<Insured> Insureds { get; set; }
        public PolicyAccountSummary Summary { get; set; }
        public Eft Eft { get; set; }
        public IdCardData IdCard { get; set; }
        public PolicyCoveragesUsages Coverages { get; set; }
        public LifePolicyDetail Life { get; set; }
        public BillingHistory History { get; set; }
        public BillingSchedule Schedule { get; set; }
        public List<DocumentInfo> Docs { get; set; } = new();
        public List<Claim> Claims { get; set; } = new();
        public string Number => Summary.Number;
        public DiyInspectionDetail Inspection; public Eft PreviousEft; public bool EftPending; public int Fails; public DateTime ValidatedUntil;
    }

    public class User
    {
        public string Password { get; set; }
        public bool PasswordExpired { get; set; }
        public bool FeedbackEligible { get; set; }
        public string Impersonates { get; set; }
        public UserProfile Profile { get; set; }
        public string EmailCode, SmsCode, SmsPhone; public DateTime SmsExpires; public Dictionary<string, string> Devices = new(); public List<Feedback> Feedback = new();
    }

    public class Data
    {
        public string MinAppVersion { get; set; }
        public AgencyView Agency { get; set; }
        public AppSelectOptions SelectOptions { get; set; }
        public PhotoTypesCategories PhotoTypes { get; set; }
        public Dictionary<string, string> Pages { get; set; }
        public List<Place> Agents { get; set; }
        public List<Place> RepairShops { get; set; }
        public List<User> Users { get; set; }
        public List<Policy> Policies { get; set; }
        public int Seq = 2600100;
    }

    class Setup { public Policy Policy; public User User; public Eft Eft; public bool Verified; }
    class NotFound : Exception { }

    public static class Server
    {
        static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web) { ReadCommentHandling = JsonCommentHandling.Skip, Converters = { new JsonStringEnumConverter() } };
        const string Locked = "Too many failed attempts. Please call customer care at (800) 555-0117.";

        /// <summary>`dotnet run --project stubs/Backend [--urls http://127.0.0.1:PORT]`: only the port of --urls is used, the host is always 127.0.0.1.</summary>
        public static void Main(string[] args)
        {
            var port = Regex.Match(new ConfigurationBuilder().AddCommandLine(args).Build()["urls"] ?? "", @":(\d+)").Groups[1].Value;
            Start($"http://127.0.0.1:{(port == "" ? "5080" : port)}").WaitForShutdown();
        }

        /// <summary>Starts the backend on url (port 0 picks a free one; app.Urls then tells which) with fresh state from data.json.</summary>
        public static WebApplication Start(string url)
        {
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), new JsonNodeOptions { PropertyNameCaseInsensitive = true }, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
            // Each brand talks to its own servers: the select options of the brand named by TORLELIN_BRAND, as the app reads it.
            if (seed["Brands"]?[Environment.GetEnvironmentVariable("TORLELIN_BRAND") ?? ""] is JsonObject brand)
                foreach (var (k, v) in brand) seed["SelectOptions"][k] = v?.DeepClone();
            var db = seed.Deserialize<Data>(JsonOptions);
            foreach (var p in db.Policies)
            {
                p.Summary.Agency ??= db.Agency;
                if (p.Summary.DiyInspectionSummary is { } d)
                    p.Inspection = new DiyInspectionDetail { InspectionId = d.InspectionId, PolicyNumber = p.Number, CreateDate = d.CreateDate, HasUserStarted = d.HasUserStarted, EndDate = d.EndDate, PhotoList = new() };
            }
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Converters.Add(new JsonStringEnumConverter()));
            var app = builder.Build();
            var tokens = new Dictionary<string, (User User, DateTime Until)>();
            var gate = new SemaphoreSlim(1);
            string[] open = { "token", "selectoptions", "logging", "contactsubmission", "password/", "registration/", "email/", "profile/ConfirmEmailChange" };
            // One request at a time (the state is plain collections); routes under /MyAccountServices/ need a signed-in user unless open.
            app.Use(async (c, next) =>
            {
                var path = Regex.Replace(c.Request.Path.Value ?? "", "/{2,}", "/");
                c.Request.Path = path;
                await gate.WaitAsync();
                try
                {
                    if (path.StartsWith("/MyAccountServices/", StringComparison.OrdinalIgnoreCase) && !open.Any(o => path[19..].StartsWith(o, StringComparison.OrdinalIgnoreCase)))
                    {
                        var h = c.Request.Headers.Authorization.ToString();
                        if (!h.StartsWith("Bearer ") || !tokens.TryGetValue(h[7..], out var t) || t.Until < DateTime.UtcNow) { c.Response.StatusCode = 401; return; }
                        c.Items["u"] = t.User;
                    }
                    await next(c);
                }
                catch (NotFound) { c.Response.StatusCode = 404; }
                finally { gate.Release(); }
            });
            app.UseRouting();
            var g = app.MapGroup("/MyAccountServices");
            User ByEmail(string e) => db.Users.FirstOrDefault(u => Same(u.Profile.Email, e));

            g.MapPost("/token", async (HttpContext c) =>
            {
                var f = QueryHelpers.ParseQuery(await new StreamReader(c.Request.Body).ReadToEndAsync());
                string F(string k) => f.TryGetValue(k, out var v) ? v.ToString() : "";
                IResult Fail(string e, string d) => Results.Json(new { error = e, error_description = d }, statusCode: 400);
                if (F("grant_type") != "password") return Fail("unsupported_grant_type", "Only password sign-in is supported.");
                if (Version.TryParse(F("versionNumber"), out var v) && v < Version.Parse(db.MinAppVersion)) return Fail("invalid_client", "Please install the most current version of the app to sign in.");
                var u = ByEmail(F("username"));
                if (u == null || u.Password != F("password")) return Fail("invalid_grant", "The e-mail address or password you entered is incorrect.");
                var token = Code(24);
                tokens[token] = (u.Impersonates != null ? ByEmail(u.Impersonates) : u, DateTime.UtcNow.AddHours(1));
                c.Response.Headers["Impersonation"] = u.Impersonates != null ? "true" : "false";
                return Results.Json(new { access_token = token, token_type = "bearer", expires_in = 3600 });
            });
            MapAccount(app, g, db, ByEmail);
            app.Start();
            Console.WriteLine($"Account backend stand-in listening on {string.Join(", ", app.Urls)} (API base {app.Urls.First()}/MyAccountServices/)");
            return app;
        }

        static void MapAccount(WebApplication app, RouteGroupBuilder g, Data db, Func<string, User> byEmail)
        {
            User U(HttpContext c) => (User)c.Items["u"];
            IEnumerable<Policy> Mine(HttpContext c) => db.Policies.Where(p => p.Insureds.Any(i => Same(i.Email, U(c).Profile.Email)));
            Policy P(HttpContext c, string n) => Mine(c).FirstOrDefault(p => p.Number == n) ?? throw new NotFound();
            Policy Insp(HttpContext c, int id) => Mine(c).FirstOrDefault(p => p.Inspection?.InspectionId == id) ?? throw new NotFound();
            Policy Find(string n) => db.Policies.FirstOrDefault(p => Same(p.Number, n));

            // Policies, profile and e-mail change
            g.MapGet("/summary", (HttpContext c) => Json(c, Mine(c).Select(p =>
            {
                if (p.Summary.DiyInspectionSummary is { IsActive: true, EndDate: { } end } d)
                {
                    d.IsActive = end.Date >= DateTime.Today;
                    d.DaysRemainingMessage = d.IsActive ? $"{(end.Date - DateTime.Today).Days} days left to send your photos" : "Your inspection has expired";
                }
                return p.Summary;
            }).ToList()));
            g.MapGet("/profile", (HttpContext c) => U(c).Profile);
            g.MapGet("/profile/GetPasswordExpired", (HttpContext c) => new PasswordExpiredResult { IsPasswordExpired = U(c).PasswordExpired });
            void SendConfirm(HttpContext c, User u) => Console.WriteLine($"[e-mail to {u.Profile.PendingEmailAddress}] Confirm your new e-mail address: {Base(c)}/MyAccountServices/profile/ConfirmEmailChange?code={u.EmailCode}");
            g.MapPost("/profile/UpdateEmail", (UserProfile b, HttpContext c) =>
            {
                var u = U(c); var e = b.Email?.Trim();
                if (!IsEmail(e)) return Failed("Please enter a valid e-mail address.");
                if (!Same(e, b.EmailVerify)) return Failed("The e-mail addresses don't match.");
                if (byEmail(e) != null) return Failed("That e-mail address is already in use.");
                u.Profile.HasPendingEmailChange = true; u.Profile.PendingEmailAddress = e; u.EmailCode = Code(16);
                SendConfirm(c, u);
                return Ok($"We sent a link to {e}. Your sign-in e-mail changes when you open it.");
            });
            g.MapGet("/profile/ResendEmailChange", (HttpContext c) =>
            {
                var u = U(c);
                if (!u.Profile.HasPendingEmailChange) return Err("No e-mail change is waiting.");
                SendConfirm(c, u);
                return Ok($"We sent the link to {u.Profile.PendingEmailAddress} again.");
            });
            g.MapGet("/profile/CancelEmailChange", (HttpContext c) =>
            {
                var u = U(c);
                if (!u.Profile.HasPendingEmailChange) return Err("No e-mail change is waiting.");
                u.Profile.HasPendingEmailChange = false; u.Profile.PendingEmailAddress = null; u.EmailCode = null;
                return Ok("Your e-mail change was cancelled.");
            });
            g.MapGet("/profile/ConfirmEmailChange", (string code) =>
            {
                var u = db.Users.FirstOrDefault(x => x.EmailCode != null && x.EmailCode == code);
                if (u == null) return Page("Link expired", "This link is no longer valid.");
                string old = u.Profile.Email, e = u.Profile.PendingEmailAddress;
                foreach (var i in db.Policies.SelectMany(p => p.Insureds).Where(i => Same(i.Email, old))) i.Email = e;
                foreach (var x in db.Users.Where(x => Same(x.Impersonates, old))) x.Impersonates = e;
                u.Profile.Email = e; u.Profile.HasPendingEmailChange = false; u.Profile.PendingEmailAddress = null; u.EmailCode = null;
                return Page("E-mail changed", $"Sign in with {Enc(e)} from now on.");
            });
            g.MapGet("/profile/GetPreferredEmail", (HttpContext c) =>
            {
                var pr = U(c).Profile; var items = (pr.PaperlessSettings ?? new()).Where(s => s.HasPaperlessBilling || s.HasPaperlessPolicyDocs).ToList();
                var pe = items.Select(s => s.AccountEmail).Where(IsEmail).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                var options = new[] { pr.Email }.Concat(pe.Where(e => !Same(e, pr.Email))).Select(e => new PreferredEmailOption
                {
                    Email = e, Selected = Same(e, pr.Email),
                    Uses = (Same(e, pr.Email) ? new[] { "Sign-in" } : new string[0]).Concat(items.Where(s => Same(s.AccountEmail, e)).Select(s => $"Paperless {s.Name} {s.Number}")).ToList()
                }).ToList();
                return new PreferredEmail { AccountEmail = pr.Email, SelectedEmail = pr.Email, Options = options, NavigateToYourPolicies = pe.All(e => Same(e, pr.Email)), ForceSync = pe.Count == 1 && !Same(pe[0], pr.Email) };
            });
            g.MapPost("/profile/SetPreferredEmail", (PreferredEmail b, HttpContext c) =>
            {
                var e = b.SelectedEmail ?? b.AccountEmail;
                if (!IsEmail(e)) return Err("Please choose an e-mail address.");
                foreach (var s in (U(c).Profile.PaperlessSettings ?? new()).Where(s => s.HasPaperlessBilling || s.HasPaperlessPolicyDocs)) s.AccountEmail = e.Trim();
                return Ok($"Paperless e-mail now goes to {e}.");
            });
            g.MapPost("/profile/UpdateProfile", (UserProfile b, HttpContext c) =>
            {
                var pr = U(c).Profile; string home = Digits(b.HomePhone), mobile = Digits(b.MobilePhone), work = b.WorkPhone == null ? pr.WorkPhone ?? "" : Digits(b.WorkPhone);
                if (string.IsNullOrWhiteSpace(b.Name)) return Err("Please enter your name.");
                if (new[] { home, mobile, work }.Any(x => x != "" && x.Length != 10)) return Err("Phone numbers need 10 digits.");
                if (mobile != (pr.MobilePhone ?? "")) pr.HasVerifiedMobileNumber = false;
                pr.Name = b.Name.Trim(); pr.GreetingNameLabelText = "Hi, " + pr.Name.Split(' ')[0]; pr.HomePhone = home; pr.MobilePhone = mobile; pr.WorkPhone = work;
                pr.PreferredContactMethod = b.PreferredContactMethod ?? pr.PreferredContactMethod;
                return Ok("Your profile was updated.");
            });
            g.MapPost("/profile/UpdatePaperlessSettings", (UserProfile b, HttpContext c) =>
            {
                var pr = U(c).Profile;
                if (!pr.AllowPaperless) return Err("Paperless delivery isn't available for your account.");
                var pairs = (b.PaperlessSettings ?? new()).Select(n => (n, o: pr.PaperlessSettings.FirstOrDefault(x => x.Number == n.Number))).Where(x => x.o != null).ToList();
                foreach (var (n, o) in pairs)
                {
                    if (n.HasPaperlessBilling != o.HasPaperlessBilling && !(o.AllowPaperlessChange && o.AllowPaperlessBilling)) return Err(o.PaperlessBillingChangeNotAllowedMessage ?? $"Paperless billing can't be changed for {o.Number}.");
                    if (n.HasPaperlessPolicyDocs != o.HasPaperlessPolicyDocs && !(o.AllowPaperlessChange && o.AllowPaperlessPolicyDocs)) return Err(o.PaperlessDocsChangeNotAllowedMessage ?? $"Paperless documents can't be changed for {o.Number}.");
                    if ((n.HasPaperlessBilling || n.HasPaperlessPolicyDocs) && !IsEmail(n.AccountEmail ?? o.AccountEmail)) return Err("Please enter a valid e-mail address for paperless delivery.");
                }
                foreach (var (n, o) in pairs) { o.HasPaperlessBilling = n.HasPaperlessBilling; o.HasPaperlessPolicyDocs = n.HasPaperlessPolicyDocs; o.AccountEmail = n.AccountEmail?.Trim() ?? o.AccountEmail; }
                return Ok("Your paperless settings were saved.");
            });
            g.MapGet("/profile/RemoveMobilePhoneNumber", (HttpContext c) =>
            {
                var pr = U(c).Profile; pr.MobilePhone = ""; pr.HasVerifiedMobileNumber = false;
                MessageDeliveryType NoText(MessageDeliveryType a) => a switch { MessageDeliveryType.TextMessage => MessageDeliveryType.None, MessageDeliveryType.EmailAndTextMessage => MessageDeliveryType.Email, _ => a };
                (pr.AlertBillIsReady, pr.AlertPolicyCancel, pr.AlertPaymentReceived, pr.AlertPaymentReminder, pr.AlertClaimsStatus) = (NoText(pr.AlertBillIsReady), NoText(pr.AlertPolicyCancel), NoText(pr.AlertPaymentReceived), NoText(pr.AlertPaymentReminder), NoText(pr.AlertClaimsStatus));
                return Ok("Your mobile number was removed.");
            });
            g.MapPost("/profile/SendVerificationForMobileNumber", (UserProfile b, HttpContext c) =>
            {
                var u = U(c); var m = Digits(b.MobilePhone);
                if (m.Length != 10) return Err("Please enter a 10-digit mobile number.");
                if (b.MobileNumberVerify != null && Digits(b.MobileNumberVerify) != m) return Err("The mobile numbers don't match.");
                u.SmsPhone = m; u.SmsCode = RandomNumberGenerator.GetInt32(100000, 1000000).ToString(); u.SmsExpires = DateTime.UtcNow.AddMinutes(10);
                Console.WriteLine($"[text message to {m}] Your verification code is {u.SmsCode}");
                return Ok($"We sent a code to {m}.");
            });
            g.MapPost("/profile/SubmitVerificationForMobileNumber", (UserProfile b, HttpContext c) =>
            {
                var u = U(c);
                if (u.SmsCode == null || u.SmsExpires < DateTime.UtcNow || b.MobileNumberConfirmationCode?.Trim() != u.SmsCode) return Failed("Invalid or expired code.");
                u.Profile.MobilePhone = u.SmsPhone; u.Profile.HasVerifiedMobileNumber = true; u.SmsCode = null;
                return Ok("Your mobile number is verified.");
            });
            foreach (var route in new[] { "/profile/UpdatePassword", "/profile/UpdateSecurity" })
                g.MapPost(route, (UserProfile b, HttpContext c) =>
                {
                    var u = U(c);
                    // An expired (temporary) password was just used to sign in, so it isn't asked for again.
                    if (!u.PasswordExpired && b.PasswordCurrent != u.Password) return Err("Your current password is incorrect.");
                    if (b.PasswordNew != b.PasswordVerify) return Err("The new passwords don't match.");
                    if (PasswordRule(b.PasswordNew) is string e) return Err(e);
                    if (b.PasswordNew == u.Password) return Err("Please choose a password you haven't used before.");
                    u.Password = b.PasswordNew; u.PasswordExpired = false;
                    return Ok("Your password was changed.");
                });
            g.MapPost("/profile/UpdatePreferences", (UserProfile b, HttpContext c) =>
            {
                var pr = U(c).Profile;
                var olds = new[] { pr.AlertBillIsReady, pr.AlertPolicyCancel, pr.AlertPaymentReceived, pr.AlertPaymentReminder, pr.AlertClaimsStatus };
                var news = new[] { b.AlertBillIsReady, b.AlertPolicyCancel, b.AlertPaymentReceived, b.AlertPaymentReminder, b.AlertClaimsStatus };
                if (!pr.HasVerifiedMobileNumber && news.Where((a, i) => a != olds[i]).Any(a => a is MessageDeliveryType.TextMessage or MessageDeliveryType.EmailAndTextMessage))
                    return Err("Verify your mobile number to get text alerts.");
                (pr.AlertBillIsReady, pr.AlertPolicyCancel, pr.AlertPaymentReceived, pr.AlertPaymentReminder, pr.AlertClaimsStatus) = (news[0], news[1], news[2], news[3], news[4]);
                (pr.BenefitsOptOut, pr.NewsOptOut, pr.TipsOptOut) = (b.BenefitsOptOut, b.NewsOptOut, b.TipsOptOut);
                return Ok("Your preferences were saved.");
            });
            g.MapPost("/notifications/SetUserPushTokenInfo", (PushTokenInfo b, HttpContext c) =>
            {
                if (string.IsNullOrEmpty(b.DeviceId) || string.IsNullOrEmpty(b.PushToken)) return Err("Device and push token are required.");
                U(c).Devices[b.DeviceId] = b.PushToken;
                return Ok();
            });
            g.MapPost("/notifications/UpdateT", (TokenInfo b, HttpContext c) =>
            {
                var d = U(c).Devices; var k = d.FirstOrDefault(x => x.Value == b.OldToken).Key;
                if (k == null || string.IsNullOrEmpty(b.NewToken)) return Err("Unknown push token.");
                d[k] = b.NewToken;
                return Ok();
            });

            // EFT (Easy Pay): start, account submit, verify (changes only), authorize start and submit; removal; cancel of a pending change
            var setups = new Dictionary<string, Setup>();
            Setup S(HttpContext c, string id) => setups.TryGetValue(id ?? "", out var s) && s.User == U(c) ? s : throw new NotFound();
            g.MapGet("/eft/setupaccountstart/{policyNumber}", (HttpContext c, string policyNumber) =>
            {
                var p = P(c, policyNumber); var b = p.Summary.BillingDetail; var e = p.Eft; var id = Code(16);
                var allow = !p.EftPending && (b.AllowEftSignup || b.AllowEftEdit);
                setups[id] = new Setup { Policy = p, User = U(c) };
                var day = e?.Day ?? Date(b.DueDate)?.Day.ToString() ?? "1";
                return new EftSetupAccountInfo
                {
                    SetupID = id, PolicyAccountNumber = p.Number, AllowEntry = allow, NextVisible = allow, SubmitAllowed = allow, HasPendingEftChanges = p.EftPending, NotAllowedShowPaymentButton = b.AllowPayment,
                    StatusMessage = p.EftPending ? "Your last Easy Pay change is still being processed." : allow ? null : "Easy Pay can't be set up online for this policy.",
                    ProcessBanner = e == null ? "Sign up for Easy Pay" : "Change your Easy Pay account", IsEditProcess = e != null, CurrentEftInfoVisible = e != null,
                    CurrentRoutingNumber = Mask(e?.Routing), CurrentAccountNumber = Mask(e?.Account), CurrentAccountType = e?.Type, CurrentWithdrawalDay = e?.Day,
                    AccountTypesOptions = new[] { "Checking", "Savings" }.Select(t => new SelectOption { Text = t, Value = t, Selected = t == (e?.Type ?? "Checking") }).ToList(),
                    WithdrawalDayOptions = Enumerable.Range(1, 28).Select(d => new SelectOption { Text = d.ToString(), Value = d.ToString(), Selected = d.ToString() == day }).ToList(),
                    AllowRemoveEft = e != null && !p.EftPending, AllowWithdrawalDayEdit = true, WithdrawalDayChangeNote = "A new withdrawal day starts with your next bill.",
                    IsLifePolicy = p.Summary.IsLifePolicy, ProductIcon = p.Summary.ProductIcon, ProductName = p.Summary.Name, AccountPolicies = new(), Messages = new(), WarningMessages = new()
                };
            });
            g.MapPost("/eft/setupaccountsubmit", (EftSetupAccountInfo b, HttpContext c) =>
            {
                var s = S(c, b.SetupID); var p = s.Policy; var e = p.Eft;
                string V(EntryField f) => f?.Value?.Trim() ?? "";
                EntryField F(EntryField f, string err) => new() { Value = f?.Value, IsValid = err == null, ValidationErrorMessage = err };
                string rt = V(b.RoutingNumber), ac = V(b.AccountNumber), ty = V(b.AccountTypeSelected), dy = V(b.WithDrawalDaySelected);
                bool keepR = e != null && (rt == "" || rt == Mask(e.Routing)), keepA = e != null && (ac == "" || ac == Mask(e.Account));
                b.RoutingNumber = F(b.RoutingNumber, keepR || Aba(rt) ? null : "Please enter a valid 9-digit routing number.");
                b.VerifyRoutingNumber = F(b.VerifyRoutingNumber, keepR || V(b.VerifyRoutingNumber) == rt ? null : "The routing numbers don't match.");
                b.AccountNumber = F(b.AccountNumber, keepA || Regex.IsMatch(ac, @"^\d{4,17}$") ? null : "Please enter a valid account number of 4 to 17 digits.");
                b.VerifyAccountNumber = F(b.VerifyAccountNumber, keepA || V(b.VerifyAccountNumber) == ac ? null : "The account numbers don't match.");
                b.AccountTypeSelected = F(b.AccountTypeSelected, ty is "Checking" or "Savings" ? null : "Please choose an account type.");
                b.WithDrawalDaySelected = F(b.WithDrawalDaySelected, int.TryParse(dy, out var d) && d is >= 1 and <= 28 ? null : "Please choose a withdrawal day from 1 to 28.");
                b.FormIsValid = new[] { b.RoutingNumber, b.VerifyRoutingNumber, b.AccountNumber, b.VerifyAccountNumber, b.AccountTypeSelected, b.WithDrawalDaySelected }.All(f => f.IsValid);
                b.IsLifePolicy = p.Summary.IsLifePolicy; b.Messages ??= new(); b.GotoEftSetupSteps = EftSetupSteps.None; b.FormValidationMessage = null;
                if (p.EftPending || !(p.Summary.BillingDetail.AllowEftSignup || p.Summary.BillingDetail.AllowEftEdit)) b.FormValidationMessage = "Easy Pay can't be changed for this policy right now.";
                if (!b.FormIsValid || b.FormValidationMessage != null) return b;
                s.Eft = new Eft { Routing = keepR ? e.Routing : rt, Account = keepA ? e.Account : ac, Type = ty, Day = d.ToString() };
                if (e != null && s.Eft.Routing == e.Routing && s.Eft.Account == e.Account && s.Eft.Type == e.Type && s.Eft.Day == e.Day) { b.FormValidationMessage = "Nothing was changed."; return b; }
                b.SubmitResult = SubmitResultStatus.Success; b.GotoEftSetupSteps = e == null ? EftSetupSteps.Authorize : EftSetupSteps.Verify;
                return b;
            });
            g.MapPost("/eft/setupverifyaccountsubmit", (EftSetupVerifyInfo b, HttpContext c) =>
            {
                var s = S(c, b.SetupID);
                if (s.Eft == null) return new EftSetupVerifyInfo { SubmitResult = SubmitResultStatus.InvalidSubmission, GotoEftSetupSteps = EftSetupSteps.AccountInfo, SetupID = b.SetupID, AccountPolicies = new() };
                s.Verified = true;
                return new EftSetupVerifyInfo
                {
                    SubmitResult = SubmitResultStatus.Success, RoutingNumber = Mask(s.Eft.Routing), AccountNumber = Mask(s.Eft.Account), AccountType = s.Eft.Type, WithdrawalDay = s.Eft.Day, WithdrawalDayLabel = "Withdrawal day",
                    GotoEftSetupSteps = EftSetupSteps.Authorize, AccountPolicies = new(), SetupID = b.SetupID, PolicyAccountNumber = s.Policy.Number
                };
            });
            EftSetupAuthorizeInfo Auth(Setup s, string id) => s.Eft == null || s.Policy.Eft != null && !s.Verified
                ? new() { SubmitResult = SubmitResultStatus.InvalidSubmission, GotoEftSetupSteps = EftSetupSteps.AccountInfo, SetupID = id, AccountPolicies = new() }
                : new()
                {
                    SubmitResult = SubmitResultStatus.Success, SetupID = id, PolicyAccountNumber = s.Policy.Number, InsuredNameLabel = "Account holder", InsuredName = s.Policy.Summary.PolicyDetail?.Policyholder,
                    InsuredAddress = s.Policy.Summary.Address?.ToString(), InsuredAddressVisible = true, RoutingNumber = Mask(s.Eft.Routing), AccountNumber = Mask(s.Eft.Account), AccountType = s.Eft.Type,
                    WithdrawalDay = s.Eft.Day, WithdrawalDayLabel = "Withdrawal day", IsLifePolicy = s.Policy.Summary.IsLifePolicy, GotoEftSetupSteps = EftSetupSteps.Authorize, AccountPolicies = new(), Authorized = new EntryField { BooleanValue = false }
                };
            g.MapPost("/eft/setupauthorizeaccountstart", (EftSetupAuthorizeInfo b, HttpContext c) => Auth(S(c, b.SetupID), b.SetupID));
            g.MapPost("/eft/setupauthorizeaccountsubmit", (EftSetupAuthorizeInfo b, HttpContext c) =>
            {
                var s = S(c, b.SetupID); var p = s.Policy; var r = Auth(s, b.SetupID);
                if (r.SubmitResult != SubmitResultStatus.Success || b.Authorized?.BooleanValue != true) { r.SubmitResult = SubmitResultStatus.InvalidSubmission; return r; }
                p.PreviousEft = p.Eft; p.Eft = s.Eft; p.EftPending = true; ApplyEft(p); setups.Remove(b.SetupID);
                Console.WriteLine($"[eft] {p.Number} now draws from {s.Eft.Type} {s.Eft.Account} (routing {s.Eft.Routing}) on day {s.Eft.Day}");
                r.Authorized = b.Authorized; r.GotoEftSetupSteps = EftSetupSteps.None;
                return r;
            });
            g.MapGet("/eft/removeeftstart/{policyNumber}", (HttpContext c, string policyNumber) =>
            {
                var p = P(c, policyNumber); var e = p.Eft;
                return new RemoveEftInfo
                {
                    PolicyNumber = p.Number, InsuredNameLabel = "Policyholder", InsuredName = p.Summary.PolicyDetail?.Policyholder, InsuredAddress = p.Summary.Address?.ToString(), AccountPolicies = new(), Authorized = new EntryField { BooleanValue = false },
                    Messages = e == null ? new() : new() { $"Withdrawals from {e.Type} account {Mask(e.Account)} will stop, and you'll be billed directly." },
                    ShowStatusMessage = e == null, StatusMessage = e == null ? "This policy isn't on Easy Pay." : null, SubmitResult = e == null ? SubmitResultStatus.InvalidSubmission : SubmitResultStatus.Success
                };
            });
            g.MapPost("/eft/removeeftsubmit", (RemoveEftInfo b, HttpContext c) =>
            {
                var p = P(c, b.PolicyNumber); b.Messages ??= new(); b.AccountPolicies ??= new();
                if (p.Eft == null || b.Authorized?.BooleanValue != true)
                {
                    b.SubmitResult = SubmitResultStatus.InvalidSubmission; b.ShowStatusMessage = true; b.StatusMessage = p.Eft == null ? "This policy isn't on Easy Pay." : "Please authorize the change.";
                    return b;
                }
                p.Eft = p.PreviousEft = null; p.EftPending = false; ApplyEft(p);
                Console.WriteLine($"[eft] {p.Number} removed from Easy Pay");
                b.SubmitResult = SubmitResultStatus.Success; b.ShowStatusMessage = false;
                return b;
            });
            g.MapGet("/eft/cancelpendingsubmit/{policyNumber}", (HttpContext c, string policyNumber) =>
            {
                var p = P(c, policyNumber);
                if (!p.EftPending) return AccountFormSubmitResult.ValidationFailed;
                p.Eft = p.PreviousEft; p.PreviousEft = null; p.EftPending = false; ApplyEft(p);
                return AccountFormSubmitResult.SubmitComplete;
            });

            // ID cards, roadside, life, claims, documents, billing
            g.MapGet("/repairshop", (HttpContext c) => db.RepairShops.Select(s => new RepairShopInformation
            {
                Name = s.Name, AddressLine1 = s.AddressLine1, AddressLine2 = s.AddressLine2, PhoneNumber = s.PhoneNumber, WebsiteUrl = s.WebsiteUrl?.Replace("{base}", Base(c)), Latitude = s.Latitude, Longitude = s.Longitude
            }).ToList());
            g.MapGet("/idcarddata/{policyNumber}", (HttpContext c, string policyNumber) => P(c, policyNumber).IdCard ?? throw new NotFound());
            g.MapGet("/idcard/{policyNumber}", (HttpContext c, string policyNumber) => P(c, policyNumber).IdCard is not { } d ? new DocumentResponse() : new DocumentResponse
            {
                DocumentFound = true,
                Document = Pdf(new[] { $"{d.CompanyName} - Insurance Identification Card", $"Policy number: {d.PolicyNumber}", $"Effective {d.PolicyEffectiveDate:MM/dd/yyyy} to {d.PolicyExpirationDate:MM/dd/yyyy}", $"Insured: {d.CustomerName1}", $"NAIC: {d.Naiccode}" }
                    .Concat(d.Vehicles.Select(v => $"{v.YearMake} {v.NcicMake} {v.VehicleModel}  VIN {v.Vin}")).Append(d.IDCardDisclaimer))
            });
            g.MapGet("/applepass", (HttpContext c, string id) => new ApplePassData { ZipData = Pass(P(c, id).IdCard ?? throw new NotFound()) });
            var roadside = new Dictionary<string, (Policy P, VehicleInfo V, DateTime Until)>();
            g.MapGet("/roadside/GetCoveragesUsages/{policyNumber}", (HttpContext c, string policyNumber) => P(c, policyNumber).Coverages ?? new PolicyCoveragesUsages { PolicyNumber = policyNumber, Vehicles = new(), RoadsideLoss = new() });
            g.MapGet("/roadside/GetRoadsideData/{policyNumber}/{vin}", (HttpContext c, string policyNumber, string vin) =>
            {
                var p = P(c, policyNumber); var v = p.Coverages?.Vehicles.FirstOrDefault(x => x.Vin == vin) ?? throw new NotFound();
                var r = new RoadsideData { PolicyNumber = policyNumber, Vin = vin };
                if (!p.Summary.IsRoadsideEligiblePolicy || v.Roadside?.Eligible != true) return r;
                var t = Code(16); r.TokenExpirationDateTime = DateTime.Now.AddMinutes(30); roadside[t] = (p, v, r.TokenExpirationDateTime);
                r.RoadsideUrl = $"{Base(c)}/roadside/request/{t}";
                return r;
            });
            app.MapGet("/roadside/request/{t}", (string t) => !roadside.TryGetValue(t, out var s) || s.Until < DateTime.Now ? Page("Request expired", "<a href=\"/roadside/close\">Close</a>") : Page("Roadside assistance",
                $"<p>{s.V.Year} {Enc(s.V.Make)} {Enc(s.V.Model)}, policy {s.P.Number}</p><form method=\"post\"><p>Where are you?<br><input name=\"location\"></p><p>What happened?<br><select name=\"problem\">" +
                string.Concat(new[] { "Flat tire", "Dead battery", "Locked out", "Out of fuel", "Needs a tow" }.Select(x => $"<option>{x}</option>")) +
                "</select></p><p>Callback number<br><input name=\"phone\"></p><button>Send request</button></form><p><a href=\"/roadside/close\">Cancel</a></p>"));
            app.MapPost("/roadside/request/{t}", async (string t, HttpRequest req) =>
            {
                if (!roadside.TryGetValue(t, out var s) || s.Until < DateTime.Now) return Page("Request expired", "<a href=\"/roadside/close\">Close</a>");
                var f = await req.ReadFormAsync(); string loc = f["location"], problem = f["problem"], ph = Digits(f["phone"]);
                if (string.IsNullOrWhiteSpace(loc) || ph.Length != 10) return Page("Check your request", $"Please give your location and a 10-digit callback number. <a href=\"/roadside/request/{t}\">Back</a>");
                roadside.Remove(t); s.V.Roadside.Used++; (s.P.Coverages.RoadsideLoss ??= new()).Add(new RoadsideLoss { LossDate = DateTime.Now });
                Console.WriteLine($"[roadside] {problem} for {s.V.Year} {s.V.Make} {s.V.Model} ({s.P.Number}) at {loc}, call {ph}");
                return Page("Help is on the way", $"<p>A provider will call {ph} within 15 minutes about: {Enc(problem)}.</p><p><a href=\"/roadside/close\">Done</a></p>");
            });
            app.MapGet("/roadside/close", () => Page("Roadside assistance", "You can close this page."));
            g.MapGet("/lifepolicy", (HttpContext c, string id) => P(c, id).Life ?? throw new NotFound());
            g.MapGet("/claims", (HttpContext c) => Mine(c).SelectMany(p => p.Claims).ToList());
            g.MapPost("/fnol", (FirstNoticeOfLoss b, HttpContext c) =>
            {
                var p = P(c, b.PolicyNumber);
                FirstNoticeOfLossSubmitResult Bad(string m) => new() { Status = SubmitResultStatus.InvalidSubmission, Message = m };
                if (!p.Summary.AllowReportClaim) return Bad("Claims for this policy can't be reported online. Please call us.");
                if (b.DateOfLoss.Date > DateTime.Today) return Bad("The date of loss can't be in the future.");
                if (string.IsNullOrWhiteSpace(b.LossLocationCity) || string.IsNullOrWhiteSpace(b.LossLocationState)) return Bad("Please tell us the city and state where the loss happened.");
                if (!IsEmail(b.InsuredEmail) || Digits(b.PhoneNumber).Length != 10) return Bad("Please enter a valid e-mail address and a 10-digit phone number.");
                var n = $"C{++db.Seq}";
                p.Claims.Add(new Claim
                {
                    PolicyName = p.Summary.Name, PolicyNumber = p.Number, ProductIcon = p.Summary.ProductIcon, Status = "Open", DateOfLoss = b.DateOfLoss.ToString("MM/dd/yyyy"), ClaimNumber = n, IsFirstParty = true, OtherParties = new(),
                    Steps = new()
                    {
                        new() { StepNumber = 1, Name = "Claim reported", Description = $"You reported the claim on {DateTime.Today:MM/dd/yyyy}.", Description2 = $"Loss in {b.LossLocationCity}, {b.LossLocationState}.", IsComplete = true, StepDate = DateTime.Now },
                        new() { StepNumber = 2, Name = "Adjuster assigned", Description = "An adjuster will call you within one business day." },
                        new() { StepNumber = 3, Name = "Payment", Description = "Payment is issued once the damage is reviewed." }
                    }
                });
                Console.WriteLine($"[claim {n}] {p.Number}: loss on {b.DateOfLoss:MM/dd/yyyy} in {b.LossLocationCity} ({b.LossLocationCounty}), {b.LossLocationState}; contact {b.InsuredEmail} {b.PhoneNumber}");
                return new FirstNoticeOfLossSubmitResult { Status = SubmitResultStatus.Success, ClaimNumber = n, Message = $"Your claim number is {n}." };
            });
            g.MapGet("/documents", (HttpContext c) => Mine(c).Select(p => new PolicyDocuments { PolicyNumber = p.Number, Docs = p.Docs }).ToList());
            g.MapGet("/document", (HttpContext c, string id) =>
            {
                var p = Mine(c).FirstOrDefault(x => x.Docs.Any(d => d.Key == id));
                var d = p?.Docs.First(x => x.Key == id); var pd = p?.Summary.PolicyDetail;
                return p == null ? new DocumentResponse() : new DocumentResponse
                {
                    DocumentFound = true,
                    Document = Pdf(new[] { $"{db.SelectOptions.CompanyName} - {d.Name}", $"Policy number: {p.Number} ({p.Summary.Name})", $"Policyholder: {pd?.Policyholder}", $"Policy period: {pd?.EffectiveDate} - {pd?.ExpirationDate}", $"Document date: {d.DisplayDate}" })
                };
            });
            g.MapGet("/billing/GetBillingHistory/{policyNumber}", (HttpContext c, string policyNumber) => P(c, policyNumber).History ?? new BillingHistory { History = new List<BillingHistoryTable>() });
            g.MapGet("/billing/GetBillingSchedule/{policyNumber}", (HttpContext c, string policyNumber) => P(c, policyNumber).Schedule ?? new BillingSchedule { Items = new() });

            // Payment: the app opens PaymentUrl + "/?" + VendorPostData, which redirects to the form (two navigations)
            var payments = new Dictionary<string, Policy>();
            g.MapGet("/payment/{policyNumber}", (HttpContext c, string policyNumber) =>
            {
                var p = P(c, policyNumber);
                if (!p.Summary.BillingDetail.AllowPayment) return new PaymentStartResult { Status = SubmitResultStatus.InvalidSubmission, Message = "Online payment isn't available for this policy." };
                var s = Code(16); payments[s] = p;
                return new PaymentStartResult { Status = SubmitResultStatus.Success, PaymentAllowed = true, PaymentUrl = $"{Base(c)}/pay", VendorPostData = "session=" + s };
            });
            app.MapGet("/pay", (string session) => Results.Redirect("/pay/form?session=" + session));
            app.MapGet("/pay/form", (string session) => !payments.TryGetValue(session ?? "", out var p) ? Page("Session ended", "Please start the payment again in the app.") : Page("Make a payment",
                $"<p>Policy {p.Number} ({Enc(p.Summary.Name)})<br>Minimum due {p.Summary.BillingDetail.MinimumDue} by {p.Summary.BillingDetail.DueDate}</p><form method=\"post\" action=\"/pay/submit?session={session}\">" +
                $"<p>Amount<br><input name=\"amount\" value=\"{Money(p.Summary.BillingDetail.MinimumDue).ToString("0.00", CultureInfo.InvariantCulture)}\"></p><p>Bank routing number<br><input name=\"routing\"></p><p>Account number<br><input name=\"account\"></p><button>Pay now</button></form>"));
            app.MapPost("/pay/submit", async (string session, HttpRequest req) =>
            {
                if (!payments.TryGetValue(session ?? "", out var p)) return Page("Session ended", "Please start the payment again in the app.");
                var f = await req.ReadFormAsync();
                if (!decimal.TryParse(f["amount"], NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) || amount <= 0 || !Aba(f["routing"]) || !Regex.IsMatch(f["account"].ToString(), @"^\d{4,17}$"))
                    return Page("Check your payment", $"Please enter an amount above zero, a valid 9-digit routing number and an account number of 4 to 17 digits. <a href=\"/pay/form?session={session}\">Back</a>");
                payments.Remove(session);
                var b = p.Summary.BillingDetail; var today = $"{DateTime.Today:MM/dd/yyyy}";
                b.Balance = Usd(Math.Max(0, Money(b.Balance) - amount)); b.MinimumDue = Usd(Math.Max(0, Money(b.MinimumDue) - amount));
                if (p.Summary.PolicyDetail.MakeAPaymentCard is { } card) card.Amount = b.MinimumDue;
                (p.History ??= new BillingHistory { History = new List<BillingHistoryTable>() }).History.Add(new BillingHistoryTable
                {
                    TransactionDate = DateTime.Today, TransactionDateDisplay = today, PolicyNumber = p.Number, TransactionType = "Payment received", EffectiveOrDueDate = DateTime.Today, EffectiveOrDueDateDisplay = today, Amount = "-" + Usd(amount), TotalDue = b.Balance, MinimumDue = b.MinimumDue
                });
                var confirmation = "P" + ++db.Seq;
                Console.WriteLine($"[payment {confirmation}] {Usd(amount)} on {p.Number}");
                return Page("Payment received", $"<p>Thank you. {Usd(amount)} was applied to policy {p.Number}. Confirmation {confirmation}.</p><p><a href=\"/pay/logoff\">Done</a></p>");
            });
            app.MapGet("/pay/logoff", () => Page("Payment", "You can close this page."));

            // Select options, finders, pages, feedback, logging, contact
            g.MapGet("/selectoptions", (HttpContext c) => Json(c, db.SelectOptions));
            app.MapGet("/finder/agents", (HttpContext c) => Finder(db.Agents, c));
            app.MapGet("/finder/repairshops", (HttpContext c) => Finder(db.RepairShops, c));
            app.MapGet("/pages/{name}", (string name) => db.Pages.TryGetValue(name, out var t) ? Page(char.ToUpper(name[0]) + name[1..].Replace('-', ' '), $"<p>{Enc(t)}</p>") : Results.NotFound());
            g.MapGet("/feedback/status", (HttpContext c) => new FeedbackStatus { IsEligible = U(c).FeedbackEligible });
            g.MapPost("/feedback/submitstep", (Feedback b, HttpContext c) =>
            {
                var u = U(c);
                if (!u.FeedbackEligible) return Err("Feedback was already given.");
                u.Feedback.Add(b); u.FeedbackEligible = b.Step != FeedbackStep.SubmitFeedback;
                Console.WriteLine($"[feedback] {u.Profile.Email} {b.Journey} {b.Step} answer {b.Answer} rating {b.Rating} {b.Message}");
                return Ok();
            });
            g.MapPost("/logging", (Logging b) => { Console.WriteLine("[app log] " + b.Message); return Ok(); });
            var contacts = new List<ContactSubmission>();
            g.MapPost("/contactsubmission", (ContactSubmission b) =>
            {
                if (string.IsNullOrWhiteSpace(b.Message)) return Err("Please enter a message.");
                if (!IsEmail(b.EmailAddress) && Digits(b.PhoneNumber).Length != 10) return Err("Please give an e-mail address or a 10-digit phone number.");
                contacts.Add(b);
                Console.WriteLine($"[contact for {b.Recipient}] {b.Name} <{b.EmailAddress}> {b.PhoneNumber}: {b.Subject} - {b.Message}");
                return Ok("Thanks, we'll be in touch within one business day.");
            });
            g.MapPost("/password/resetpassword", (ForgotPasswordInfo b) =>
            {
                var u = byEmail(b.Email);
                if (u == null) return Err("We couldn't find an account with that e-mail address.");
                u.Password = "Tmp" + RandomNumberGenerator.GetInt32(10000000, 100000000); u.PasswordExpired = true;
                Console.WriteLine($"[e-mail to {u.Profile.Email}] Your temporary password is {u.Password}. You'll choose a new one after you sign in.");
                return Ok($"We sent a temporary password to {u.Profile.Email}.");
            });

            // Registration and forgotten e-mail: three failed identity checks lock the policy
            g.MapPost("/registration/FindPolicy", (FindRegistration b) => Find(b.PolicyNumber) is not { } p
                ? new FindPolicyRegistrationResult { Status = SubmitResultStatus.InvalidSubmission, Message = "We couldn't find that policy number." }
                : new FindPolicyRegistrationResult { Status = p.Fails >= 3 ? SubmitResultStatus.InvalidSubmission : SubmitResultStatus.Success, Message = p.Fails >= 3 ? Locked : null, PolicyNumber = p.Number, IsCommercialAccount = p.IsCommercial, IsPolicyLocked = p.Fails >= 3 });
            g.MapPost("/registration/ValidateCustomer", (RegistrationCustomerInfo b) =>
            {
                var p = Find(b.PolicyNumber); var r = new ValidateRegistrationResult { Status = SubmitResultStatus.Error, VerifiedPolicyNumber = p?.Number };
                if (p == null) { r.IsPolicyInvalid = true; r.Message = "We couldn't find that policy number."; return r; }
                if (p.Fails >= 3) { r.IsPolicyLocked = true; r.Message = Locked; return r; }
                if (!Matches(p, Date(p.IsCommercial ? b.EffectiveDate : b.DateOfBirth), b.Zip))
                {
                    r.IsPolicyLocked = ++p.Fails >= 3; r.IsCustomerNotFound = !r.IsPolicyLocked; r.Message = r.IsPolicyLocked ? Locked : "The information you entered doesn't match our records.";
                    return r;
                }
                p.Fails = 0;
                r.Insureds = p.Insureds.Select((i, k) => new ValidateRegistrationResult.Insured { Name = i.Name, CustomerId = k + 1, IsAlreadyRegistered = i.Email != null }).ToList();
                if (r.Insureds.All(i => i.IsAlreadyRegistered)) { r.IsAlreadyRegistered = true; r.Message = "Everyone on this policy already has an account."; return r; }
                p.ValidatedUntil = DateTime.UtcNow.AddMinutes(30); r.Status = SubmitResultStatus.Success;
                return r;
            });
            string LoginError(RegistrationCustomerInfo b) => !IsEmail(b.Email) ? "Please enter a valid e-mail address." : byEmail(b.Email) != null ? "An account already uses that e-mail address." : b.Password == null ? null : PasswordRule(b.Password);
            g.MapPost("/registration/ValidateLoginInfo", (RegistrationCustomerInfo b) => LoginError(b) is string e
                ? new ValidateRegistrationResult { Status = SubmitResultStatus.Error, Message = e, IsAlreadyRegistered = byEmail(b.Email) != null }
                : new ValidateRegistrationResult { Status = SubmitResultStatus.Success, VerifiedPolicyNumber = b.PolicyNumber });
            g.MapPost("/registration/Register", (RegistrationCustomerInfo b) =>
            {
                var p = Find(b.PolicyNumber);
                if ((LoginError(b) ?? PasswordRule(b.Password)) is string e) return Err(e);
                if (p == null || p.ValidatedUntil < DateTime.UtcNow) return Err("Please confirm your policy details again.");
                var open = p.Insureds.Where(x => x.Email == null).ToList();
                var i = string.IsNullOrWhiteSpace(b.InsuredName) && open.Count == 1 ? open[0] : open.FirstOrDefault(x => Same(x.Name, b.InsuredName));
                if (i == null) return Err("Please choose who you are on this policy.");
                i.Email = b.Email.Trim();
                db.Users.Add(new User
                {
                    Password = b.Password, FeedbackEligible = true,
                    Profile = new UserProfile
                    {
                        Name = i.Name, Email = i.Email, GreetingNameLabelText = "Hi, " + i.Name.Split(' ')[0], HomePhone = "", MobilePhone = "", WorkPhone = "", AllowPaperless = true,
                        PaperlessSettings = new() { new() { Number = p.Number, Name = p.Summary.Name, ProductIcon = p.Summary.ProductIcon, AllowPaperlessChange = true, AllowPaperlessBilling = true, AllowPaperlessPolicyDocs = true, AccountEmail = i.Email } }
                    }
                });
                Console.WriteLine($"[registration] {i.Email} registered as {i.Name} on {p.Number}");
                return Ok("Your account is ready. Sign in with your e-mail address and password.");
            });
            g.MapPost("/email/forgotemail", (ForgotEmailInfo b) => Find(b.PolicyNumber) is not { } p
                ? new ForgotEmailSubmitResult { Status = SubmitResultStatus.InvalidSubmission, Message = "We couldn't find that policy number." }
                : new ForgotEmailSubmitResult { Status = p.Fails >= 3 ? SubmitResultStatus.InvalidSubmission : SubmitResultStatus.Success, Message = p.Fails >= 3 ? Locked : null, IsCommercialAccount = p.IsCommercial, IsPolicyLocked = p.Fails >= 3 });
            g.MapPost("/email/verifyaccount", (ForgotEmailInfo b) =>
            {
                var p = Find(b.PolicyNumber); var r = new ForgotEmailSubmitResult { Status = SubmitResultStatus.InvalidSubmission, IsCommercialAccount = p?.IsCommercial ?? false };
                if (p == null) { r.Message = "We couldn't find that policy number."; return r; }
                if (p.Fails >= 3) { r.IsPolicyLocked = true; r.Message = Locked; return r; }
                if (!Matches(p, b.BirthEffectiveDate, b.ZipCode)) { r.IsPolicyLocked = ++p.Fails >= 3; r.Message = r.IsPolicyLocked ? Locked : "The information you entered doesn't match our records."; return r; }
                p.Fails = 0;
                var i = p.Insureds.FirstOrDefault(x => x.Email != null && (p.IsCommercial || x.DateOfBirth?.Date == b.BirthEffectiveDate.Date));
                if (i == null) { r.Message = "No online account is registered for this policy yet."; return r; }
                // The message is the e-mail address itself: the app shows it and fills it in on the sign-in page.
                r.Status = SubmitResultStatus.Success; r.Message = i.Email;
                return r;
            });

            // DIY inspection: photos are kept with new ids; submitting needs every mandatory photo type
            string PhotoError(Policy p, InspectionPhotoRequest b, bool replacing, out byte[] bytes)
            {
                bytes = null;
                if (!Same(p.Number, b.PolicyNumber)) return "The photo doesn't belong to this policy.";
                if (!p.Summary.DiyInspectionSummary.IsActive) return "This inspection is closed.";
                var t = db.PhotoTypes.PhotoTypes.FirstOrDefault(x => x.PhotoTypeId == b.TypeId);
                if (t == null) return "Unknown photo type.";
                if (!replacing && p.Inspection.PhotoList.Count(x => x.PhotoTypeId == t.PhotoTypeId) >= (t.MaximumNumberPhotos ?? 1)) return $"You already have the most photos allowed for {t.Name}.";
                try { bytes = Convert.FromBase64String(b.FullPhoto ?? ""); } catch (FormatException) { }
                return bytes is { Length: > 0 } ? null : "The photo is empty.";
            }
            g.MapGet("/inspection/GetPhotoTypesAndCatgories", () => db.PhotoTypes);
            g.MapGet("/inspection/GetInspection/{policyNumber}", (HttpContext c, string policyNumber) => P(c, policyNumber).Inspection ?? throw new NotFound());
            g.MapGet("/inspection/GetFullImage/{photoId:int}", (HttpContext c, int photoId) => Mine(c).Where(p => p.Inspection != null).SelectMany(p => p.Inspection.PhotoList).FirstOrDefault(x => x.PhotoApiPhotoId == photoId) ?? throw new NotFound());
            g.MapPost("/inspection/InspectionStarted/{id:int}", (HttpContext c, int id) =>
            {
                var p = Insp(c, id); var s = p.Summary.DiyInspectionSummary;
                if (!s.IsActive) return Err("This inspection is closed.");
                p.Inspection.HasUserStarted = s.HasUserStarted = true; s.DiyActionButtonText = "Continue inspection";
                return Ok();
            });
            g.MapPost("/inspection/RemoveImage/{id:int}/{photoId:int}", (HttpContext c, int id, int photoId) =>
            {
                var p = Insp(c, id);
                if (!p.Summary.DiyInspectionSummary.IsActive) return Err("This inspection is closed.");
                return p.Inspection.PhotoList.RemoveAll(x => x.PhotoApiPhotoId == photoId) > 0 ? Ok() : Err("That photo wasn't found.");
            });
            g.MapPost("/inspection/UploadImage", (InspectionPhotoRequest b, HttpContext c) =>
            {
                var p = Insp(c, b.InspectionId);
                if (PhotoError(p, b, false, out var bytes) is string e) return new UploadImageResult { Status = SubmitResultStatus.Error, Message = e };
                var id = ++db.Seq;
                p.Inspection.PhotoList.Add(new Photo { PhotoId = id, PhotoApiPhotoId = id, PhotoTypeId = b.TypeId, Label = b.ImageLabel, PhotoBytes = bytes });
                return new UploadImageResult { Status = SubmitResultStatus.Success, PhotoId = id };
            });
            g.MapPost("/inspection/UpdateImage", (InspectionPhotoUpdateRequest b, HttpContext c) =>
            {
                var p = Insp(c, b.InspectionId); var ph = p.Inspection.PhotoList.FirstOrDefault(x => x.PhotoApiPhotoId == b.PhotoId);
                if (ph == null) return Err("That photo wasn't found.");
                if (PhotoError(p, b, true, out var bytes) is string e) return Err(e);
                ph.PhotoBytes = bytes; ph.Label = b.ImageLabel ?? ph.Label; ph.PhotoTypeId = b.TypeId;
                return Ok();
            });
            g.MapPost("/inspection/SubmitInspection/{id:int}", (HttpContext c, int id) =>
            {
                var p = Insp(c, id); var s = p.Summary.DiyInspectionSummary;
                if (!s.IsActive) return Failed("This inspection is closed.");
                var missing = db.PhotoTypes.PhotoTypes.Where(t => t.IsMandatory == true && p.Inspection.PhotoList.Count(x => x.PhotoTypeId == t.PhotoTypeId) < Math.Max(1, t.MinimumNumberPhotos ?? 1)).Select(t => t.Name).ToList();
                if (missing.Any()) return Failed("Please add photos of: " + string.Join(", ", missing) + ".");
                p.Inspection.DateTimeUserSubmittedPhotos = s.DateTimeUserSubmittedPhotos = DateTime.Now;
                s.IsActive = false; s.IsViewPhotosOnly = true; s.DiyActionButtonText = "View photos"; s.DiyActionButtonMessage = $"You sent your photos on {DateTime.Today:MM/dd/yyyy}."; s.DaysRemainingMessage = "Photos sent";
                Console.WriteLine($"[inspection {id}] {p.Number}: {p.Inspection.PhotoList.Count} photos submitted");
                return Ok("Thanks! We received your photos.");
            });
        }

        static void ApplyEft(Policy p)
        {
            var b = p.Summary.BillingDetail; var e = p.Eft; var life = p.Summary.IsLifePolicy;
            b.PaymentInfo = p.Summary.PolicyDetail.Mode = e != null ? (life ? PaymentInformationType.LifeEFT : PaymentInformationType.EFTPolicy) : (life ? PaymentInformationType.Life : PaymentInformationType.Payable);
            b.AllowEftSignup = e == null; b.AllowEftEdit = e != null; b.AllowPayment = e == null;
            b.BillingMethodDetail = e != null ? $"Easy Pay (EFT) from {e.Type} {Mask(e.Account)} on day {e.Day}" : "Direct bill, monthly";
            if (p.Summary.PolicyDetail.MakeAPaymentCard is { } m) m.MakeAPaymentVisible = e == null;
        }

        static bool Matches(Policy p, DateTime? d, string zip) => d != null && Digits(zip).StartsWith(p.Summary.Address.ZipCode) && (p.IsCommercial
            ? Date(p.Summary.PolicyDetail.EffectiveDate) is { } e && e.Month == d.Value.Month && e.Day == d.Value.Day
            : p.Insureds.Any(i => i.DateOfBirth?.Date == d.Value.Date));

        /// <summary>Agents or repair shops matching the finder query (search text, zip, map box), nearest first, ten a page.</summary>
        static object Finder(List<Place> all, HttpContext c)
        {
            var q = c.Request.Query;
            double Q(string k) => double.TryParse(q[k], NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0;
            string s = q["search"].ToString().Trim(); var zip = (int)Q("zip"); var page = Math.Max(1, (int)Q("page"));
            var (lat, lng) = Q("zipLat") != 0 ? (Q("zipLat"), Q("zipLng")) : Q("userLat") != 0 ? (Q("userLat"), Q("userLng")) : (Q("centerLat"), Q("centerLng"));
            var rows = all.Where(p => s == "" || $"{p.Name} {p.AddressLine1} {p.AddressLine2}".Contains(s, StringComparison.OrdinalIgnoreCase))
                .Where(p => zip == 0 || p.AddressLine2.Contains(zip.ToString("D5")) || Q("zipLat") != 0 && Miles(p, Q("zipLat"), Q("zipLng")) <= 25)
                .Where(p => Q("neLng") == 0 || p.Latitude <= Q("neLat") && p.Latitude >= Q("swLat")
                    && (Q("swLng") <= Q("neLng") ? p.Longitude >= Q("swLng") && p.Longitude <= Q("neLng") : p.Longitude >= Q("swLng") || p.Longitude <= Q("neLng")))
                .Select(p => new { p.Name, p.AddressLine1, p.AddressLine2, p.PhoneNumber, WebsiteUrl = p.WebsiteUrl?.Replace("{base}", Base(c)), p.Latitude, p.Longitude, Distance = lat == 0 && lng == 0 ? 0 : Math.Round(Miles(p, lat, lng), 1) })
                .OrderBy(x => x.Distance).ThenBy(x => x.Name).ToList();
            return new { MoreResultsAvailable = rows.Count > page * 10, Locations = rows.Skip((page - 1) * 10).Take(10) };
        }

        static double Miles(Place p, double lat, double lng)
        {
            double R(double d) => d * Math.PI / 180;
            var a = Math.Pow(Math.Sin(R(p.Latitude - lat) / 2), 2) + Math.Cos(R(lat)) * Math.Cos(R(p.Latitude)) * Math.Pow(Math.Sin(R(p.Longitude - lng) / 2), 2);
            return 3958.8 * 2 * Math.Asin(Math.Sqrt(a));
        }

        /// <summary>A one-page PDF (Helvetica, one line per string).</summary>
        static byte[] Pdf(IEnumerable<string> lines)
        {
            var text = "BT /F1 12 Tf 72 740 Td 16 TL " + string.Concat(lines.Select(l => "(" + Regex.Replace(Regex.Replace(l ?? "", @"[^\x20-\x7E]", "?"), @"[()\\]", @"\$0") + ") Tj T* ")) + "ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>", $"<< /Length {text.Length} >>\nstream\n{text}\nendstream"
            };
            var sb = new StringBuilder("%PDF-1.4\n"); var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++) { offsets.Add(sb.Length); sb.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n"); }
            var xref = sb.Length;
            sb.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n").Append(string.Concat(offsets.Select(o => $"{o:D10} 00000 n \n")));
            sb.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        /// <summary>A wallet pass package (a zip holding pass.json) for an ID card.</summary>
        static byte[] Pass(IdCardData d)
        {
            // The zip holds pass.json alone; Apple Wallet takes only packages that also carry
            // manifest.json and a signature, with passTypeIdentifier and teamIdentifier in
            // pass.json.
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            using (var w = new StreamWriter(zip.CreateEntry("pass.json").Open()))
                w.Write(JsonSerializer.Serialize(new
                {
                    formatVersion = 1, serialNumber = d.PolicyNumber, organizationName = d.CompanyName, description = "Insurance ID card",
                    generic = new { primaryFields = new[] { new { key = "policy", label = "Policy", value = d.PolicyNumber } }, secondaryFields = d.Vehicles.Select((v, i) => new { key = "v" + i, label = "Vehicle", value = $"{v.YearMake} {v.NcicMake} {v.VehicleModel}" }) }
                }));
            return ms.ToArray();
        }

        static SubmitResult Ok(string message = null) => new() { Status = SubmitResultStatus.Success, Message = message };
        /// <summary>A refused submission; Failed where the app's handler reads an Error status as the refusal (e-mail change, code check, inspection submit).</summary>
        static SubmitResult Err(string message) => new() { Status = SubmitResultStatus.InvalidSubmission, Message = message };
        static SubmitResult Failed(string message) => new() { Status = SubmitResultStatus.Error, Message = message };
        static bool Same(string a, string b) => a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
        static bool IsEmail(string s) => s != null && Regex.IsMatch(s.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        static string PasswordRule(string s) => s != null && s.Length >= 8 && s.Any(char.IsLetter) && s.Any(char.IsDigit) ? null : "Passwords need at least 8 characters, with a letter and a number.";
        static string Digits(string s) => new((s ?? "").Where(char.IsDigit).ToArray());
        static bool Aba(string s) => s != null && Regex.IsMatch(s, @"^\d{9}$") && (3 * (s[0] + s[3] + s[6] - 3 * '0') + 7 * (s[1] + s[4] + s[7] - 3 * '0') + (s[2] + s[5] + s[8] - 3 * '0')) % 10 == 0;
        static string Mask(string s) => s == null ? null : "****" + s[Math.Max(0, s.Length - 4)..];
        static string Code(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
        static DateTime? Date(string s) => DateTime.TryParse(s, CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.None, out var d) ? d : null;
        static decimal Money(string s) => decimal.TryParse((s ?? "").Replace("$", "").Replace(",", ""), NumberStyles.Number, CultureInfo.InvariantCulture, out var v) ? v : 0;
        static string Usd(decimal d) => "$" + d.ToString("N2", CultureInfo.InvariantCulture);
        static string Enc(string s) => WebUtility.HtmlEncode(s);
        /// <summary>JSON with the seed's "{base}" placeholders turned into this server's address as the caller reached it.</summary>
        static IResult Json(HttpContext c, object o) => Results.Content(JsonSerializer.Serialize(o, JsonOptions).Replace("{base}", Base(c)), "application/json");
        static string Base(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";
        static IResult Page(string title, string body) => Results.Content(
            $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width\"><title>{title}</title></head><body><h1>{title}</h1>{body}</body></html>", "text/html; charset=utf-8");
    }
}
