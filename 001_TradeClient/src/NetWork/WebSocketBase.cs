/*
 * Keeps one WebSocketSharp connection to the quote server and routes its messages into
 * AppDataCenter. The constructor builds the client and wires its four events. GetInstanceManager
 * creates the client once for IPRConfig.WEBSOCKET_SERVER_URL, and StartConnectToServerAsync starts
 * the connection. On open the status becomes 1 and, after a reconnect, the ware quote list is
 * requested again; on close the status becomes 2 and a reconnect is scheduled. Incoming JSON is
 * dispatched by its first property name and handled on the UI thread, and AppDataCenter.isRecon
 * and WareQuotDic are shared across these steps.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TradeClient.DataCenter;
using WebSocketSharp;
using TradeClient.Utils;
using PELVONOR.UI;
using TradeClient.Model;
using TradeClient.Controllers;
using System.Timers;

namespace TradeClient.NetWork
{
    public class WebSocketBase
    {
        WebSocket webSocketClient;
        /// <summary>
        /// A single instance shared by both accessors; GetInstance returns null until
        /// GetInstanceManager has been read once.
        /// </summary>
        private static WebSocketBase _webSocketHelperInstance;
        /// <summary>
        /// Manual-reset, so once SignalWhenAlive sets it, it stays signalled until it is reset.
        /// </summary>
        EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
        private object lockObj_ = new object();
        System.Timers.Timer heartBeatTimer = new System.Timers.Timer(2000);
        // Set by stop() and cleared by StartConnectToServerAsync; while set, a close does not reconnect.
        private volatile bool stopped = false;
        public static WebSocketBase GetInstance()
        {

            return _webSocketHelperInstance;
        }


        public static WebSocketBase GetInstanceManager
        {
            get
            {
                if (_webSocketHelperInstance == null)
                {
                    _webSocketHelperInstance = new WebSocketBase(IPRConfig.WEBSOCKET_SERVER_URL);
                }
                return _webSocketHelperInstance;
            }
        }

        public WebSocketBase(String url)
        {
            webSocketClient = new WebSocket(url);
            webSocketClient.OnError += webSocketClient_Error;
            webSocketClient.OnOpen += webSocketClient_Opened;
            webSocketClient.OnClose += webSocketClient_Closed;
            webSocketClient.OnMessage += webSocketClient_MessageReceived;
        }

        /// <summary>
        /// 延迟时间返回后完成的Task
        /// </summary>
        /// <param name="millisecondsDelay">延迟时间</param>
        /// <param name="cancellationToken">取消标记</param>
        /// <returns>Task</returns>
        Task DelayAsync(int millisecondsDelay, CancellationToken cancellationToken)
        {
            // A one-shot timer: the period Timeout.Infinite makes it fire once after the delay.
            // Cancelling disposes it and cancels the task, and TrySet lets whichever happens first
            // decide the result.
            var tcs = new TaskCompletionSource<bool>();
            var timer = new System.Threading.Timer(_ => tcs.TrySetResult(true), null, millisecondsDelay, Timeout.Infinite);
            cancellationToken.Register(() =>
            {
                timer.Dispose();
                tcs.TrySetCanceled();
            });
            return tcs.Task;
        }

        public void StartConnectToServerAsync()
        {
            stopped = false;
            // ConnectAsync returns at once; success or failure arrives later through the OnOpen,
            // OnError and OnClose handlers.
            webSocketClient.ConnectAsync();
            Console.WriteLine("Waiting WebSocket connnet......");

        }

        public void _QuotWareTrendHistory(String ware, short period, uint start, short count)
        {
            // Builds the subscription text by joining strings: ware "X1" and period 5 give
            // {"pcsub":"app_trade_X1_5", "cycle":"5"}.
            String s = "{\"pcsub\":\"app_trade_" + ware + "_" + period + "\", \"cycle\":\"" + period + "\"}";
            webSocketClient.Send(s);
        }

        /// <summary>
        /// 发送获取多商品当日数据请求(查询的商品为在线商品列表)
        /// </summary>
        public void _SelectWaresQuot()
        {
            // Emptying the dictionary first means the next pclist reply finds at most one entry.
            // That reply then takes the full-list path in onReceive instead of being treated as a
            // push update.
            AppDataCenter.SharedInstance.WareQuotDic = new System.Collections.Generic.Dictionary<string, WareQuotModel>();

            var _s = "{\"pclist\":\"app_trade\"}";
            send(_s);
        }
        

        private void Close()
        {
            if (webSocketClient != null)
            {
                webSocketClient.Close();
            }
        }

        private void SignalWhenAlive(object sender, EventArgs e)
        {
            if (webSocketClient.IsAlive)
            {
                waitHandle.Set();
            }
        }

        /// <summary>
        /// Goes through send, so a ping goes out only while the socket is alive.
        /// </summary>
        private void heatBeat(object sender, ElapsedEventArgs e)
        {
            send("{'event':'ping'}");
        }

        private void webSocketClient_Error(Object sender, ErrorEventArgs e)
        {
            CCLog.Info("WEBSocket连接出错" + e.Message);
        }

        private void webSocketClient_MessageReceived(Object sender, MessageEventArgs e)
        {

            onReceive(e.Data);
        }

        private void webSocketClient_Opened(Object sender, EventArgs e)
        {
            AppDataCenter.SharedInstance.UpdateStatus(1);
            CCLog.Info("WEBSocket连接成功");
            // The quote list is requested again here when isRecon is set, as the close handler
            // does before it reconnects.
            if (AppDataCenter.SharedInstance.isRecon)
            {
                _SelectWaresQuot();
            }
        }

        /// <summary>
        /// Status 2 marks disconnected; isRecon is set so the next open asks for quotes again.
        /// Unless stop() was called, one reconnect is made two seconds later on a pool thread; a
        /// failed attempt closes again and so schedules the next.
        /// </summary>
        private void webSocketClient_Closed(Object sender, CloseEventArgs e)
        {
            AppDataCenter.SharedInstance.UpdateStatus(2);
            // The IsAlive check skips scheduling if the socket is already open again.
            if (!stopped && !webSocketClient.IsAlive)
            {
                AppDataCenter.SharedInstance.isRecon = true;
                try
                {
                    Task.Delay(2000).ContinueWith(delegate
                    {
                        // Checked again after the delay, so a stop() within those two seconds
                        // prevents the attempt.
                        if (!stopped)
                        {
                            webSocketClient.ConnectAsync();
                        }
                    });
                    CCLog.Info("WEBSocket断开重连");
                }
                catch (Exception ex)
                {
                    CCLog.Info("WEBSocket断开重连" + ex.Message);
                    // If the delayed attempt could not be scheduled, a second attempt is made at
                    // once.
                    if (!webSocketClient.IsAlive)
                    {
                        AppDataCenter.SharedInstance.isRecon = true;
                        webSocketClient.ConnectAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true while isRecon is set and clears the flag only once the socket is alive.
        /// During a reconnect it keeps returning true; the first call after the socket opens
        /// returns true and clears the flag, so later calls return false.
        /// </summary>
        public Boolean isReconnect()
        {
            if (AppDataCenter.SharedInstance.isRecon)
            {
                if (webSocketClient.IsAlive)
                {
                    AppDataCenter.SharedInstance.isRecon = false;
                }
                return true;
            }
            return false;
        }

        public Boolean isRun()
        {
            return webSocketClient != null && webSocketClient.IsAlive;
        }

        public void send(String channle)
        {
            // A message sent while the socket is not alive is dropped, though it is still logged.
            if (webSocketClient != null && webSocketClient.IsAlive)
            {
                webSocketClient.Send(channle);
            }
            CCLog.Info("WEBSocket发送" + channle);
        }

        /// <summary>
        /// 停止WebSocket
        /// </summary>
        public void stop()
        {
            stopped = true;
            // Only an open socket is closed here; a socket that is still connecting is left alone,
            // but stopped keeps any later close from reconnecting.
            if (webSocketClient != null && webSocketClient.ReadyState == WebSocketState.Open)
            {
                webSocketClient.Close();
            }
        }

        private void onReceive(String data)
        {
            // The first property's path picks the handler: {"pclist":...,"data":...} gives
            // "pclist". Keys other than "rep" and "pclist" are ignored.
            JObject jObject = JsonConvert.DeserializeObject<JObject>(data);
            String key = jObject.First.Path;
            CCLog.Info("WEBSocket接收" + key);
            switch (key)
            {
                case "rep":
                        DRAROVEXHelper.RunOnUIThread(() =>
                        {
                            AppDataCenter.SharedInstance.HandleQuotWareTrend(data);
                        });

                    break;

                case "pclist":
                    // The lock covers only the queueing of the delegate; its body runs later on
                    // the UI thread, outside the lock.
                    lock (lockObj_)
                    {
                            DRAROVEXHelper.RunOnUIThread(() =>
                            {
                                if (jObject.ContainsKey("data"))
                                {
                                    // More than one stored quote means the list is already loaded,
                                    // so the data is applied as a push update. With zero or one
                                    // entry, as after _SelectWaresQuot empties the dictionary, the
                                    // full list is loaded and CoreQuotControl then handles it.
                                    if (AppDataCenter.SharedInstance.WareQuotDic != null && AppDataCenter.SharedInstance.WareQuotDic.Count > 1)
                                    {

                                        AppDataCenter.SharedInstance.HandlePushQuotData(jObject["data"].ToString());

                                    }
                                    else
                                    {
                                        AppDataCenter.SharedInstance.HandlerSelectQuotData(jObject["data"].ToString());

                                        CoreQuotControl.GetInstance.HandleSelectWaresQuot();
                                    }
                                }
                            });
                    }
                    break;
            }
        }
    }
}
