// Stand-in for the game's web-service server: in memory, on 127.0.0.1, reached as an HTTP proxy that serves the
// game's HTTPS requests itself through their CONNECT tunnel, with a certificate from its own root; not the real server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;

/// <summary>Answers the web-service actions from in-memory accounts; every tunnel gets one answer, then closes.</summary>
public class GameServerStandIn
{
    class Account
    {
        public string sId, sName, sPassword;
        public int iBillz = 150, iNonos, iBestScore, iBestDistance, iBestBillz;
        public bool bShared;
        public List<string> lAchievements = new List<string>(), lBoosts = new List<string>();
    }

    static readonly string[][] tAchievements = {
        new[] { "first_run", "First run", "Finish a run" },
        new[] { "distance_500", "Long walk", "Run 500 m in one run" },
        new[] { "coins_50", "Billz hunter", "Pick up 50 billz in one run" } };
    static readonly string[][] tPacks = {
        new[] { "billz_pack_1", "0.99 €", "500" },
        new[] { "billz_pack_2", "1.99 €", "1200" },
        new[] { "billz_pack_3", "4.99 €", "3500" } };
    static readonly Dictionary<string, int> dBoostPrices = new Dictionary<string, int> { { "boost_billz_x2", 100 }, { "boost_nonos_x2", 100 } };
    static readonly string[] tNeedToken = { "GetBillz", "StartGame", "EndGame", "BuyBoost", "RemoveBoost", "HasAlreadyShare", "BuyByAndroid", "HighscoreByScore", "HighscoreByDistance", "HighscoreByBillz" };

    readonly List<Account> lAccounts = new List<Account>();
    readonly Dictionary<string, Account> dTokens = new Dictionary<string, Account>();
    readonly Dictionary<string, X509Certificate2> dCertificates = new Dictionary<string, X509Certificate2>();
    TcpListener listener;
    X509Certificate2 certRoot;

    public Uri ProxyUri { get; private set; }

    #region Host API
    /// <summary>Makes its root certificate and listens on an ephemeral 127.0.0.1 port.</summary>
    public void Start()
    {
        using RSA rsaRoot = RSA.Create(2048);
        CertificateRequest request = new CertificateRequest("CN=Game server stand-in root", rsaRoot, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign, true));
        certRoot = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int iPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        ProxyUri = new Uri("http://127.0.0.1:" + iPort + "/");
        Task.Run(Accept);
    }

    /// <summary>Points the client at the stand-in: the HTTP proxy setting, and its root in the device's trust store.</summary>
    public void UseAsProxy()
    {
        HttpClient.DefaultProxy = new WebProxy(ProxyUri);
        StandIn.SetTrustedRoot(certRoot);
    }

    public void Stop()
    {
        listener.Stop();
    }

    /// <summary>Seeds an account (same rules as SignUpAction) and returns its id.</summary>
    public string AddUser(string _sName, string _sPassword, string _sEmail)
    {
        lock (lAccounts)
        {
            string sError = Validate(_sName, _sEmail, _sPassword, _sPassword);
            if (sError != null)
                throw new ArgumentException(sError);
            return Create(_sName, _sPassword).sId;
        }
    }

    /// <summary>Seeds a finished run, as EndGameAction stores it.</summary>
    public void AddRun(string _sName, int _iScore, int _iDistance, int _iBillz)
    {
        lock (lAccounts)
            Run(lAccounts.First(a => a.sName == _sName), _iScore, _iDistance, _iBillz, 0);
    }
    #endregion

    #region HTTP
    async Task Accept()
    {
        try
        {
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client));
            }
        }
        catch (Exception) { } // Stop() ends the loop
    }

    /// <summary>Only a CONNECT tunnel is served: TLS as the host it names, then one request inside it.</summary>
    void Serve(TcpClient _client)
    {
        try
        {
            using (_client)
            using (NetworkStream stream = _client.GetStream())
            {
                string[] tLines = ReadHead(stream);
                if (tLines == null)
                    return;
                string[] tFirst = tLines[0].Split(' ');
                if (tFirst[0] != "CONNECT")
                {
                    stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                    return;
                }
                stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                using (SslStream ssl = new SslStream(stream))
                {
                    ssl.AuthenticateAsServer(Certificate(tFirst[1].Split(':')[0]));
                    tLines = ReadHead(ssl);
                    if (tLines == null)
                        return;
                    string sLength = tLines.FirstOrDefault(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase));
                    byte[] tBody = new byte[sLength == null ? 0 : int.Parse(sLength.Substring(15).Trim())];
                    ssl.ReadExactly(tBody);

                    string sPath = tLines[0].Split(' ')[1];
                    string sAction = sPath.Split('?')[0].TrimEnd('/').Split('/').Last();

                    byte[] tAnswer = Encoding.UTF8.GetBytes(Answer(sAction, Encoding.UTF8.GetString(tBody)).ToJson());
                    byte[] tHead = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json; charset=utf-8\r\nContent-Length: "
                        + tAnswer.Length + "\r\nConnection: close\r\n\r\n");
                    ssl.Write(tHead);
                    ssl.Write(tAnswer);
                }
            }
        }
        catch (Exception) { } // client went away
    }

    /// <summary>The request line and headers, up to the empty line; null when the client closes first.</summary>
    static string[] ReadHead(System.IO.Stream _stream)
    {
        List<byte> lHead = new List<byte>();
        while (!(lHead.Count >= 4 && lHead[^4] == '\r' && lHead[^3] == '\n' && lHead[^2] == '\r' && lHead[^1] == '\n'))
        {
            int iByte = _stream.ReadByte();
            if (iByte < 0)
                return null;
            lHead.Add((byte)iByte);
        }
        return Encoding.ASCII.GetString(lHead.ToArray()).Split("\r\n");
    }

    /// <summary>A certificate for that host name, signed by the stand-in's root, made once.</summary>
    X509Certificate2 Certificate(string _sHost)
    {
        lock (dCertificates)
        {
            if (!dCertificates.TryGetValue(_sHost, out X509Certificate2 cert))
            {
                using RSA rsa = RSA.Create(2048);
                CertificateRequest request = new CertificateRequest("CN=" + _sHost, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                SubjectAlternativeNameBuilder san = new SubjectAlternativeNameBuilder();
                san.AddDnsName(_sHost);
                request.CertificateExtensions.Add(san.Build());
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
                using X509Certificate2 certPublic = request.Create(certRoot, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddMonths(6), Guid.NewGuid().ToByteArray());
                cert = certPublic.CopyWithPrivateKey(rsa);
                dCertificates[_sHost] = cert;
            }
            return cert;
        }
    }
    #endregion

    #region Actions
    JsonData Answer(string _sAction, string _sBody)
    {
        JsonData request;
        try { request = JsonMapper.ToObject(_sBody); }
        catch (Exception) { return Error("BadRequest", "Unreadable request"); }
        JsonData data = Has(request, "data") && request["data"].IsObject ? request["data"] : new JsonData();
        string sName = _sAction.EndsWith("Action") ? _sAction.Substring(0, _sAction.Length - 6) : _sAction;

        lock (lAccounts)
        {
            Account account = null;
            if (tNeedToken.Contains(sName) && !dTokens.TryGetValue(Str(request, "token"), out account))
                return Error("SecurityError", null);
            JsonData answer = Obj();
            switch (sName)
            {
                case "SignIn":
                    account = lAccounts.FirstOrDefault(a => a.sName == Str(data, "username") && a.sPassword == Str(data, "password"));
                    return account == null ? Error("LoginError", "Wrong login or password") : SignIn(account);
                case "AltSignIn":
                    account = lAccounts.FirstOrDefault(a => a.sId == Str(data, "id"));
                    return account == null ? Error("LoginError", "Unknown user") : SignIn(account);
                case "SignUp":
                    string sError = Validate(Str(data, "name"), Str(data, "email"), Str(data, "password"), Str(data, "password_confirmation"));
                    if (sError != null)
                        return Error("ValidationError", sError);
                    answer["id"] = Create(Str(data, "name"), Str(data, "password")).sId;
                    break;
                case "GetBillz":
                case "HasAlreadyShare":
                    if (sName == "HasAlreadyShare" && !account.bShared)
                    {
                        account.bShared = true;
                        account.iBillz += 50;
                    }
                    answer["billz"] = account.iBillz;
                    break;
                case "StartGame":
                    account.lBoosts.Clear(); // the boosts bought before are used by this run
                    answer["play_id"] = Guid.NewGuid().ToString("N");
                    break;
                case "EndGame":
                    List<string> lNew = Run(account, Int(data, "_iScore"), Int(data, "_iTotalDistance"), Int(data, "_iNbCoins"), Int(data, "_iNbNonos"));
                    answer["pos_score"] = Rank(account, "score");
                    answer["pos_distance"] = Rank(account, "distance");
                    answer["pos_billz"] = Rank(account, "billz");
                    answer["billz"] = account.iBillz;
                    answer["nonos"] = account.iNonos;
                    JsonData end = Success(answer);
                    end["achievements"] = Arr();
                    foreach (string sId in lNew)
                    {
                        JsonData achievement = Obj();
                        achievement["_id"] = sId;
                        end["achievements"].Add(achievement);
                    }
                    return end;
                case "BuyBoost":
                case "RemoveBoost":
                    string sItem = Str(data, "item");
                    if (!dBoostPrices.TryGetValue(sItem, out int iPrice))
                        return Error("UnknownItem", "Unknown item " + sItem);
                    if (sName == "BuyBoost")
                    {
                        if (account.iBillz < iPrice)
                            return Error("NotEnoughBillz", "Not enough billz");
                        account.iBillz -= iPrice;
                        account.lBoosts.Add(sItem);
                    }
                    else if (account.lBoosts.Remove(sItem))
                        account.iBillz += iPrice;
                    answer["billz"] = account.iBillz;
                    break;
                case "GetPack":
                    answer["pack"] = Packs();
                    break;
                case "GetStateServer":
                    break;
                case "BuyByAndroid":
                case "BuyByAndroidHs":
                    string[] tPack = tPacks.FirstOrDefault(p => p[0] == Str(data, "productId"));
                    if (tPack == null)
                        return Error("UnknownProduct", "Unknown product");
                    if (account != null)
                        account.iBillz += int.Parse(tPack[2]);
                    answer["status_buy"] = "True";
                    answer["productId"] = tPack[0];
                    answer["pack"] = tPack[2];
                    break;
                case "HighscoreByScore":
                case "HighscoreByDistance":
                case "HighscoreByBillz":
                case "HighscoreHs":
                    string sSort = sName == "HighscoreHs" ? Str(data, "type") : sName.Substring(11).ToLowerInvariant();
                    List<Account> lRanked = Ranked(sSort);
                    answer["highscore"] = Rows(lRanked, sSort, 0, 10);
                    int iMe = account == null ? -1 : lRanked.IndexOf(account);
                    answer["highscore_others"] = iMe < 0 ? Arr() : Rows(lRanked, sSort, iMe - 2, iMe + 3);
                    break;
                default:
                    return Error("UnknownAction", "Unknown action " + _sAction);
            }
            return Success(answer);
        }
    }

    JsonData SignIn(Account _account)
    {
        string sToken = Guid.NewGuid().ToString();
        dTokens[sToken] = _account;
        JsonData answer = Obj();
        answer["token"] = sToken;
        answer["game_achievements"] = Arr();
        foreach (string[] tAchievement in tAchievements)
        {
            JsonData achievement = Obj();
            achievement["_id"] = tAchievement[0];
            achievement["name"] = tAchievement[1];
            achievement["description"] = tAchievement[2];
            answer["game_achievements"].Add(achievement);
        }
        JsonData user = Obj();
        user["name"] = _account.sName;
        user["user_achievements"] = Arr();
        foreach (string sId in _account.lAchievements)
            user["user_achievements"].Add(sId);
        user["pack"] = Packs();
        user["billz"] = _account.iBillz;
        user["nonos"] = _account.iNonos;
        answer["user_data"] = user;
        return Success(answer);
    }

    string Validate(string _sName, string _sEmail, string _sPassword, string _sConfirmation)
    {
        if (string.IsNullOrWhiteSpace(_sName))
            return "Name is empty";
        if (lAccounts.Any(a => a.sName == _sName))
            return "Name already taken";
        if (_sEmail == null || !_sEmail.Contains('@'))
            return "Email is not valid";
        if (_sPassword == null || _sPassword.Length < 4)
            return "Password is too short (4 characters at least)";
        if (_sPassword != _sConfirmation)
            return "Passwords do not match";
        return null;
    }

    Account Create(string _sName, string _sPassword)
    {
        Account account = new Account { sId = (lAccounts.Count + 1).ToString(), sName = _sName, sPassword = _sPassword };
        lAccounts.Add(account);
        return account;
    }

    /// <summary>Stores a run and returns the achievements it unlocked.</summary>
    List<string> Run(Account _account, int _iScore, int _iDistance, int _iCoins, int _iNonos)
    {
        _account.iBillz += _iCoins;
        _account.iNonos += _iNonos;
        _account.iBestScore = Math.Max(_account.iBestScore, _iScore);
        _account.iBestDistance = Math.Max(_account.iBestDistance, _iDistance);
        _account.iBestBillz = Math.Max(_account.iBestBillz, _iCoins);
        bool[] tReached = { true, _iDistance >= 500, _iCoins >= 50 };
        List<string> lNew = new List<string>();
        for (int i = 0; i < tAchievements.Length; ++i)
            if (tReached[i] && !_account.lAchievements.Contains(tAchievements[i][0]))
                lNew.Add(tAchievements[i][0]);
        _account.lAchievements.AddRange(lNew);
        return lNew;
    }
    #endregion

    #region Rankings
    static int Measure(Account _account, string _sSort)
    {
        return _sSort == "distance" ? _account.iBestDistance : _sSort == "billz" ? _account.iBestBillz : _account.iBestScore;
    }

    List<Account> Ranked(string _sSort)
    {
        return lAccounts.OrderByDescending(a => Measure(a, _sSort)).ToList();
    }

    int Rank(Account _account, string _sSort)
    {
        return Ranked(_sSort).IndexOf(_account) + 1;
    }

    static JsonData Rows(List<Account> _lRanked, string _sSort, int _iFrom, int _iTo)
    {
        JsonData rows = Arr();
        for (int i = Math.Max(0, _iFrom); i < Math.Min(_iTo, _lRanked.Count); ++i)
        {
            JsonData row = Obj();
            row["pseudo"] = _lRanked[i].sName;
            row["score"] = Measure(_lRanked[i], _sSort);
            row["rank"] = i + 1;
            rows.Add(row);
        }
        return rows;
    }
    #endregion

    #region Json
    static JsonData Packs()
    {
        JsonData packs = Arr();
        foreach (string[] tPack in tPacks)
        {
            JsonData pack = Obj();
            pack["productId"] = tPack[0];
            pack["price"] = tPack[1];
            pack["billz"] = tPack[2];
            packs.Add(pack);
        }
        return packs;
    }

    static JsonData Obj()
    {
        JsonData json = new JsonData();
        json.SetJsonType(JsonType.Object);
        return json;
    }

    static JsonData Arr()
    {
        JsonData json = new JsonData();
        json.SetJsonType(JsonType.Array);
        return json;
    }

    static JsonData Success(JsonData _data)
    {
        JsonData json = Obj();
        json["status"] = "success";
        json["data"] = _data;
        return json;
    }

    static JsonData Error(string _sType, string _sMessage)
    {
        JsonData json = Obj();
        json["status"] = "error";
        json["error"] = Obj();
        json["error"]["type"] = _sType;
        if (_sMessage != null)
            json["error"]["message"] = _sMessage;
        return json;
    }

    static bool Has(JsonData _json, string _sKey)
    {
        return _json != null && _json.IsObject && _json.ContainsKey(_sKey) && _json[_sKey] != null;
    }

    static string Str(JsonData _json, string _sKey)
    {
        return Has(_json, _sKey) ? _json[_sKey].ToString() : string.Empty;
    }

    static int Int(JsonData _json, string _sKey)
    {
        int.TryParse(Str(_json, _sKey), out int iValue);
        return iValue;
    }
    #endregion
}
