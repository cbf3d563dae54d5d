/*
 * Waits for a start request from a local client and hands the game URL to a form. StartWait binds
 * two loopback listeners, each served by its own thread: one on port 843 answers every connection
 * with a cross-domain policy XML, and one on the given port starts a ReceiveMessage thread for
 * each accepted connection. ReceiveMessage reads length-prefixed UTF-8 messages of the form
 * game|agent|start|url. On the first message that matches the stored game and agent with an http
 * or https URL, it closes that client, tears down both listeners through Clear and calls the
 * form's OnGetAutoStartUrl on the form's thread.
 */
namespace WebGameShellNet10
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    public class AutoStartGameTool
    {
        public delegate void deleteOnGetAutoStartUrl(string url);

        private InterfaceAutoStartForm _form;
        private string _game;
        private string _agent;

        private Socket serverSocket;
        private Socket security843Socket;
        private Thread serverThread;
        private Thread security843Thread;
        private string startUrl;

        public void StartWait(InterfaceAutoStartForm form, string game, string agent, int port)
        {
            // DefaultWebProxy is process-wide, so this removes the proxy for every later
            // WebRequest in the process, not only for this class.
            WebRequest.DefaultWebProxy = null;

            this._form = form;
            this._game = game;
            this._agent = agent;

            IPAddress localAddress = IPAddress.Parse("127.0.0.1");

            // Each listener is set up in its own try, so if binding port 843 fails the main port
            // still starts. A failed bind leaves that socket field set but with no thread, and
            // Clear still closes the socket.
            try
            {
                security843Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                security843Socket.Bind(new IPEndPoint(localAddress, 843));
                security843Socket.Listen(10);
                security843Thread = new Thread(new ThreadStart(this.ListenSecurity843Connect));
                security843Thread.Priority = ThreadPriority.Highest;
                security843Thread.Start();
            }
            catch (Exception)
            {
            }

            try
            {
                serverSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                serverSocket.Bind(new IPEndPoint(localAddress, port));
                // The main port accepts a backlog of 255 pending connections, while the 843
                // listener accepts only 10.
                serverSocket.Listen(255);
                serverThread = new Thread(new ThreadStart(this.ListenClientConnect));
                serverThread.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Null checks let a second call skip what the first one already released. ReceiveMessage
        /// calls this from its own thread, which is neither of the two threads aborted here.
        /// </summary>
        public void Clear()
        {
            // Each listener is aborted while it waits in Accept, before its socket is closed: once
            // closed, its loop only throws and catches, and Mono fails to abort such a thread.
            try
            {
                if (security843Thread != null)
                {
                    try
                    {
                        security843Thread.Abort();
                    }
                    catch (Exception)
                    {
                    }
                    security843Thread = null;
                }
                if (security843Socket != null)
                {
                    try
                    {
                        security843Socket.Close();
                        security843Socket = null;
                    }
                    catch (Exception)
                    {
                    }
                }

                if (serverThread != null)
                {
                    try
                    {
                        serverThread.Abort();
                    }
                    catch (Exception)
                    {
                    }
                    serverThread = null;
                }
                if (serverSocket != null)
                {
                    try
                    {
                        serverSocket.Close();
                        serverSocket = null;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        //收到新客户端的Connect请求时的事件方法  
        private void ListenClientConnect()
        {
            // Each accepted client gets its own thread, so several clients can be read at the same
            // time; those receive threads are not stored in any field.
            while (true)
            {
                Socket clientSocket = null;
                try
                {
                    clientSocket = serverSocket.Accept();
                }
                catch (Exception)
                {
                }
                if (clientSocket != null)
                {
                    //开启一个新的线程不停的接收客户端发送过来的消息  
                    Thread receiveThread = new Thread(ReceiveMessage);
                    receiveThread.Start(clientSocket);
                }
            }
        }

        //接收客户端发送过来的消息  
        private void ReceiveMessage(object clientSocket)
        {
            // msgLen is the number of bytes wanted for the current frame and nowLen is how many
            // have arrived; both start set up for a 4-byte length prefix. isPolicy becomes true
            // after the first read, so the policy check applies only to the opening bytes of a
            // connection.
            byte[] buffer = null;
            Socket myClientSocket = null;
            //的到客户端接收数据大小  
            int msgLen = 4;
            int nowLen = 0;
            bool isPolicy = false;
            try
            {
                buffer = new byte[1024];
                myClientSocket = (Socket)clientSocket;
            }
            catch (Exception)
            {
                buffer = null;
                myClientSocket = null;
            }

            while (myClientSocket != null)
            {
                try
                {
                    int n = myClientSocket.Receive(buffer, nowLen, msgLen - nowLen, SocketFlags.None);
                    // Checked before n is added. If the connection opens with the fixed four-byte
                    // marker, up to 20 more bytes are read and discarded, the policy XML is sent,
                    // and framing restarts with a fresh 4-byte prefix.
                    if (buffer[0] == 0x3c && buffer[1] == 0x70 && buffer[2] == 0x6f && buffer[3] == 0x6c && !isPolicy)
                    {
                        //说明初始发送过来的数据是请求认证的,xml
                        myClientSocket.Receive(buffer, 20, SocketFlags.None);
                        SendCrossdomain(myClientSocket);
                        msgLen = 4;
                        nowLen = 0;
                        isPolicy = true;
                        continue;
                    }
                    isPolicy = true;
                    nowLen += n;
                    // Receive returns zero when the peer has closed the connection, which ends
                    // this thread.
                    if (n == 0)
                    {
                        myClientSocket.Close();
                        break;
                    }

                    // The prefix is an Int32 in the machine's byte order, which is little-endian
                    // on x86. For example, bytes 1E 00 00 00 give msgLen 30, so later reads fill
                    // buffer[0..29] before decoding. A length above 1024 replaces the buffer with
                    // a larger one.
                    if (msgLen == 4 && nowLen == 4)
                    {
                        msgLen = BitConverter.ToInt32(buffer, 0);
                        nowLen = 0;
                        if (msgLen > buffer.Length)
                        {
                            buffer = new byte[msgLen];
                        }
                        continue;
                    }
                    else if (msgLen > nowLen)
                    {
                        continue;
                    }
                    //发送过来的数据是二进制的,需要byte[]的必要长度,然后转换string  
                    string str = Encoding.UTF8.GetString(buffer, 0, msgLen);
                    msgLen = 4;
                    nowLen = 0;
                    string[] arr = str.Split('|');
                    Uri url;
                    // Only a web address is handed to the game window.
                    if (arr[0] == _game && arr[1] == _agent && arr[2] == "start"
                        && Uri.TryCreate(arr[3], UriKind.Absolute, out url)
                        && (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps))
                    {
                        this.startUrl = arr[3];
                        try
                        {
                            myClientSocket.Shutdown(SocketShutdown.Both);
                            myClientSocket.Close();
                            myClientSocket = null;
                        }
                        catch (Exception)
                        {
                        }
                        // Clear runs on this receive thread, so its aborts reach only the listener
                        // threads. Invoke then blocks this thread until OnGetAutoStartUrl returns
                        // on the form's thread.
                        Clear();
                        ((Form)_form).Invoke(new deleteOnGetAutoStartUrl(_form.OnGetAutoStartUrl), new object[] { startUrl });
                        break;
                    }
                }
                catch (Exception)
                {
                    // Any error, such as a read on a closed socket or a policy reply that fails,
                    // closes the client and ends this thread.
                    try
                    {
                        myClientSocket.Shutdown(SocketShutdown.Both);
                        myClientSocket.Close();
                    }
                    catch (Exception)
                    {
                    }
                    break;
                }
            }
        }

        private void ListenSecurity843Connect()
        {
            // A single buffer is reused for every connection; the request bytes are read only to
            // consume them and are never inspected.
            byte[] buffer = new byte[1024];
            while (true)
            {
                Socket clientSocket = null;
                try
                {
                    clientSocket = security843Socket.Accept();
                }
                catch (Exception)
                {
                }
                if (clientSocket != null)
                {
                    try
                    {
                        // Each connection gets one read, one policy reply and a close, and this
                        // thread serves one client at a time.
                        clientSocket.Receive(buffer);
                        SendCrossdomain(clientSocket);
                    }
                    catch (Exception)
                    {
                    }
                    clientSocket.Close();
                }
            }
        }

        private static void SendCrossdomain(Socket myClientSocket)
        {
            // The only allowed domain is the host of AllConfig.STARTURL, so STARTURL must already
            // hold an absolute URL. Otherwise new Uri throws, and both callers catch the
            // exception.
            string msg = "<?xml version=\"1.0\"?>"
                                + "<cross-domain-policy>"
                                + "<site-control permitted-cross-domain-policies=\"all\"/>"
                                + "<allow-access-from domain=\"" + new Uri(AllConfig.STARTURL).Host + "\" to-ports=\"*\"/>"
                                + "</cross-domain-policy>";
            if (myClientSocket != null)
            {
                //将发送的string信息转换为Byte型数据  
                byte[] sendData = Encoding.UTF8.GetBytes(msg);
                //向客户端发送Byte型数据  
                myClientSocket.Send(sendData);//这个就是Flash Player会收到的信息
            }
        }
    }
}
