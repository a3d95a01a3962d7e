/*
 * Runs a minimal FTP-over-TLS server for the upload tests. The constructor makes the share folder,
 * has openssl create a certificate and PFX, copies the certificate into the trust folder under a
 * free hash-numbered name, starts listening and hands each accepted connection to its own
 * background thread running Serve. Serve keeps per-connection state (current folder, login, the
 * control stream and a passive data listener) and swaps in an SslStream after AUTH, so USER counts
 * only on an encrypted control channel. Dispose stops the listener and removes the trusted
 * certificate copy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace LPRSuite.Tests
{
    /// <summary>
    /// A small FTPS share for the LPR data upload test: explicit TLS (AUTH TLS) on 127.0.0.1:21, the port the upload's
    /// client always uses, with TLS on the data channel too, one user, and a local folder as its root. Its certificate
    /// is made by openssl for 127.0.0.1 and trusted, while the share runs, in the user's own Mono trust folder, so the
    /// client checks it the usual way. Answers only the commands the client sends: PWD, CWD, MKD, SIZE, PASV/EPSV, STOR.
    /// </summary>
    public sealed class FtpsShare : IDisposable
    {
        /// <summary>
        /// Local folder that every FTP path is resolved under; the FTP path / maps to it.
        /// </summary>
        public readonly string Root;
        /// <summary>
        /// trusted is the path of this share's certificate copy in the trust folder, the one
        /// Dispose deletes.
        /// </summary>
        readonly string user, password, trusted;
        readonly X509Certificate2 certificate;
        /// <summary>
        /// Port 21 is fixed because the client under test always connects there, so the port must
        /// be free when a share is made.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 21);

        public FtpsShare(string folder, string user, string password)
        {
            this.user = user;
            this.password = password;
            Root = Path.Combine(folder, "share");
            Directory.CreateDirectory(Root);
            OpenSsl(folder, "req -x509 -newkey rsa:2048 -nodes -keyout share.key -out share.crt -days 1 -subj /CN=127.0.0.1 -addext subjectAltName=IP:127.0.0.1");
            // The PFX bundles the private key with the certificate, which AuthenticateAsServer
            // needs; its password is the one X509Certificate2 is given below.
            OpenSsl(folder, "pkcs12 -export -in share.crt -inkey share.key -out share.pfx -passout pass:share -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            certificate = new X509Certificate2(Path.Combine(folder, "share.pfx"), "share");
            string trust = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust");
            Directory.CreateDirectory(trust);
            // openssl's subject hash names the trusted file; the suffix starts at 0 and rises past
            // any file already there, so with hash.0 and hash.1 present this share writes hash.2.
            string hash = OpenSsl(folder, "x509 -hash -noout -in share.crt").Trim();
            int n = 0;
            while (File.Exists(trusted = Path.Combine(trust, hash + "." + n)))
                n++;
            File.Copy(Path.Combine(folder, "share.crt"), trusted);
            listener.Start();
            // Accept loop: the catch lets the thread end when accepting fails with a
            // SocketException, as after Dispose stops the listener.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        // Each session gets its own background thread, so one blocked session
                        // never holds up the others or keeps the test process alive.
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Stop();
            // Deletes only this share's own numbered copy, leaving any other trusted files in
            // place.
            File.Delete(trusted);
        }

        /// <summary>
        /// Runs openssl in the given folder, so relative file names such as share.key land there,
        /// and returns its standard output; a non-zero exit throws with the arguments in the
        /// message.
        /// </summary>
        static string OpenSsl(string folder, string arguments)
        {
            using (Process p = Process.Start(new ProcessStartInfo("openssl", arguments) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                // Standard error is drained asynchronously while standard output is read, so
                // openssl can't stall on a full error pipe before it exits.
                p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new InvalidOperationException("openssl " + arguments + " failed");
                return output;
            }
        }

        /// <summary>
        /// Absolute paths start at the root, relative ones at cwd, and outer slashes are trimmed so
        /// Path.Combine doesn't treat the result as rooted: cwd /a with b/c gives Root/a/b/c, /x
        /// gives Root/x, and cwd / with b gives Root/b.
        /// </summary>
        string Local(string cwd, string path)
        {
            return Path.Combine(Root, (path.StartsWith("/") ? path : cwd + "/" + path).Trim('/'));
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                Stream stream = client.GetStream();
                // A fresh reader is made over each new stream; this first one reads the plain
                // socket until AUTH.
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string cwd = "/", command;
                bool loggedIn = false, userOk = false;
                // Set by PASV or EPSV and consumed by the next STOR, so a STOR with no passive
                // command before it has no listener to accept on.
                TcpListener data = null;
                // The lambda captures the stream variable, not its value, so once AUTH replaces it
                // every reply goes out through TLS.
                Action<string> send = line =>
                {
                    byte[] bytes = Encoding.ASCII.GetBytes(line + "\r\n");
                    stream.Write(bytes, 0, bytes.Length);
                };
                try
                {
                    send("220 share");
                    while ((command = reader.ReadLine()) != null)
                    {
                        // The verb is the first space-separated word, upper-cased; the argument is
                        // all after the first space, so 'STOR my file.txt' gives STOR and 'my
                        // file.txt', and a bare 'PWD' gives an empty argument.
                        string verb = command.Split(' ')[0].ToUpperInvariant();
                        string arg = command.Length > verb.Length ? command.Substring(verb.Length + 1) : "";
                        // Before login only the commands needed to reach it, plus QUIT, are
                        // answered.
                        if (!loggedIn && verb != "AUTH" && verb != "USER" && verb != "PASS" && verb != "QUIT")
                        {
                            send("530 log in first");
                            continue;
                        }
                        switch (verb)
                        {
                            case "AUTH":
                                // The 234 reply has to go out in plain text before the handshake,
                                // since the client starts TLS only once it reads it.
                                send("234 TLS");
                                SslStream ssl = new SslStream(stream);
                                // No client certificate is asked for, only TLS 1.2 is offered and
                                // revocation is not checked.
                                ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                                stream = ssl;
                                // The old reader still points at the raw socket; all later command
                                // lines must be read through the TLS stream.
                                reader = new StreamReader(stream, Encoding.ASCII);
                                break;
                            // The reply is the same whether the name matched or not; a wrong name,
                            // or one sent before AUTH, only shows up as a refusal at PASS.
                            case "USER": userOk = arg == user && stream is SslStream; send("331 password"); break;
                            case "PASS": loggedIn = userOk && arg == password; send(loggedIn ? "230 logged in" : "530 refused"); break;
                            // Advertises SIZE as the one extra feature.
                            case "FEAT": send("211-Features:"); send(" SIZE"); send("211 End"); break;
                            case "PWD": send("257 \"" + cwd + "\""); break;
                            case "CWD":
                                string to = Local(cwd, arg);
                                if (Directory.Exists(to))
                                {
                                    // cwd is rebuilt from the resolved local path relative to
                                    // Root: Root/a/b becomes /a/b, and CWD / resolves to Root
                                    // itself, giving /.
                                    cwd = "/" + to.Substring(Root.Length).Trim('/');
                                    send("250 ok");
                                }
                                else
                                    send("550 no such folder");
                                break;
                            // CreateDirectory also makes missing parents and does not fail on a
                            // folder that exists, so MKD always replies 257.
                            case "MKD": Directory.CreateDirectory(Local(cwd, arg)); send("257 made"); break;
                            case "SIZE":
                                string file = Local(cwd, arg);
                                // The 213 reply carries the file's length in bytes.
                                send(File.Exists(file) ? "213 " + new FileInfo(file).Length : "550 no such file");
                                break;
                            case "EPSV":
                            case "PASV":
                                // Port 0 lets the system pick a free port, which the reply then
                                // reports.
                                data = new TcpListener(IPAddress.Loopback, 0);
                                data.Start();
                                int port = ((IPEndPoint)data.LocalEndpoint).Port;
                                // EPSV sends only the port; PASV sends the address and the port
                                // split into high and low bytes, so port 50000 goes out as 195,80
                                // (195 × 256 + 80).
                                send(verb == "EPSV" ? "229 (|||" + port + "|)" : "227 (127,0,0,1," + port / 256 + "," + port % 256 + ")");
                                break;
                            case "STOR":
                                // 150 goes out first because the client opens the data connection
                                // only after reading it; that connection then does its own TLS
                                // handshake with the same certificate.
                                send("150 send");
                                using (TcpClient dc = data.AcceptTcpClient())
                                using (SslStream ds = new SslStream(dc.GetStream()))
                                using (FileStream fs = File.Create(Local(cwd, arg)))
                                {
                                    ds.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                                    // Copies until the client closes the data connection, which
                                    // marks the end of the file.
                                    ds.CopyTo(fs);
                                }
                                // Each passive listener serves one transfer, so every STOR needs
                                // its own PASV or EPSV first.
                                data.Stop();
                                send("226 stored");
                                break;
                            // Accepted with no effect on the session.
                            case "PBSZ": case "PROT": case "TYPE": case "NOOP": send("200 ok"); break;
                            // Returning ends the session; the using block closes the connection.
                            case "QUIT": send("221 bye"); return;
                            default: send("502 not here"); break;
                        }
                    }
                }
                catch (Exception) { }
            }
        }
    }
}
