/*
 * Answers a text question by running the native MSPSearch call on a background thread and polling
 * it from a coroutine, so the frame loop is not blocked. StartIFlyQA stores the requested answer
 * type and starts LookForThread. That coroutine waits for the thread, parses the JSON into a
 * dictionary from service to answer text, and raises QAEndHanle with the chosen answer or with
 * empty strings. IsQAing stays true from the start of the thread until that callback.
 */
using System;
using System.Collections;
using System.Threading;
using DraveRix.MiniJSON;
using System.Collections.Generic;
using System.Text;

namespace SPVoiceAI
{
    //问答
    public class IFlyQABehaviour : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// It is invoked without a null check on every path, including empty input, so a handler
        /// must be attached before StartIFlyQA.
        /// </summary>
        public EventHandler<TEventArgs> QAEndHanle;//问答结束回调函数

        //返回JSON数据中的operation值的选项
        private enum Operation { ANSWER, QUERY, PLAY }

        /// <summary>
        /// This is sent as the parameter string of every MSPSearch call.
        /// </summary>
        private string m_MSP_Params_str = "nlp_version = 2.0";//MSP 问答需要的参数
        private bool m_isDone = true;//当前进行对话中
        private string m_InputText;//输入的文字
        private string m_json;//TextUnderstander返回的json
        private Dictionary<string, string> m_QAResultDic = new Dictionary<string, string>();//封装JSON解析后的Dic
        private string m_QAType;//问题类型

        private Thread m_Thread;//TextUnderstander的读取线程（太久阻塞ui）

        /// <summary>
        /// Only results whose operation string equals this enum name, ANSWER, pass CollectInfo.
        /// </summary>
        private Operation operation = Operation.ANSWER;

        public bool IsQAing { get; private set; }//问答中

        //开始问答
        public void StartIFlyQA(string QAType, string tartgeText)
        {
            if (String.IsNullOrEmpty(tartgeText))
            {
                QAEndHanle(this, new TEventArgs(String.Empty, String.Empty));
                return;
            }

            // Ends an earlier question's polling coroutine so only the new question raises the
            // callback.
            StopAllCoroutines();

            if (!m_isDone)
            {
                m_Thread.Abort();
            }

            m_QAType = QAType;
            m_InputText = tartgeText;
            StartCoroutine(LookForThread(m_InputText));
        }

        //查找线程
        IEnumerator LookForThread(string inputText)
        {
            IsQAing = true;

            m_Thread = new Thread(() => { StartMSPSearch(inputText); });
            m_Thread.Start();

            // Waits at least until the end of this frame, then checks once per frame until the
            // search thread finishes.
            yield return new UnityEngine.WaitForEndOfFrame();

            while (m_Thread.IsAlive)
            {
                yield return 0;
            }

            // An empty value covers both a null result from a failed search and a search that
            // returned no text.
            if (string.IsNullOrEmpty(m_json))
            {
                QAEndHanle(this, new TEventArgs(String.Empty, String.Empty));
                IsQAing = false;
                m_isDone = true;
                yield break;
            }

            //解析Json
            m_QAResultDic = AnalyzeJson_Ret_Str(m_json);
            //如果得到了解释，立刻返回
            if (m_QAResultDic.Count > 0)
            {
                // The caller's requested type wins, then openQA, chat, baike, faq, datetime and
                // calc in that order; for example, with type "weather" and results for only chat
                // and faq, the chat text is returned.
                if (m_QAResultDic.ContainsKey(m_QAType))
                {
                    QAEndHanle(this, new TEventArgs(m_QAResultDic, m_QAResultDic[m_QAType]));
                    IsQAing = false;
                    yield break;
                }
                else if (m_QAResultDic.ContainsKey("openQA"))
                {
                    QAEndHanle(this, new TEventArgs(m_QAResultDic, m_QAResultDic["openQA"]));
                    IsQAing = false;
                    yield break;
                }
                else if (m_QAResultDic.ContainsKey("chat"))
                {
                    QAEndHanle(this, new TEventArgs(m_QAResultDic, m_QAResultDic["chat"]));
                    IsQAing = false;
                    yield break;
                }
                else if (m_QAResultDic.ContainsKey("baike"))
                {
                    QAEndHanle(this, new TEventArgs(m_QAResultDic, m_QAResultDic["baike"]));
                    IsQAing = false;
                    yield break;
                }
                else if (m_QAResultDic.ContainsKey("faq"))
                {
                    QAEndHanle(this, new TEventArgs(m_QAResultDic, m_QAResultDic["faq"]));
                    IsQAing = false;
                    yield break;
                }
                else if (m_QAResultDic.ContainsKey("datetime"))
                {
                    QAEndHanle(this, new TEventArgs(m_QAResultDic, m_QAResultDic["datetime"]));
                    IsQAing = false;
                    yield break;
                }
                else if (m_QAResultDic.ContainsKey("calc"))
                {
                    QAEndHanle(this, new TEventArgs(m_QAResultDic, m_QAResultDic["calc"]));
                    IsQAing = false;
                    yield break;
                }
            }
            // Reached when no result passed the filters or none matched a listed service, so the
            // caller still gets its one callback.
            QAEndHanle(this, new TEventArgs(String.Empty, String.Empty));
            IsQAing = false;
        }

        //执行搜索
        void StartMSPSearch(string _inputText)
        {
            var data = Encoding.UTF8.GetBytes(_inputText);
            // The byte count is passed by reference as the data length and equals data.Length, for
            // example 6 for two CJK characters. errorCode is not read afterwards, so a failure
            // shows only as a null or empty json.
            uint len = (uint)Encoding.UTF8.GetByteCount(_inputText);
            int errorCode = (int)IFlySDK.MSPErrorCode.MSP_SUCCESS;
            string json = IFlySDK.MSCDLL.MSPSearch(m_MSP_Params_str, data, ref len, ref errorCode);
            // A search overtaken by a newer question leaves m_json to the newer one.
            if (Thread.CurrentThread == m_Thread)
            {
                m_json = json;
            }
        }

        //解析传回的Json数据
        Dictionary<string, string> AnalyzeJson_Ret_Str(string json)
        {
            // The as-cast leaves dic null when the top level is not a JSON object, and CollectInfo
            // ignores null, so the result is then empty.
            Dictionary<string, object> dic = Json.Deserialize(json) as Dictionary<string, object>;
            Dictionary<string, string> rt_dic = new Dictionary<string, string>();
            CollectInfo(dic, rt_dic);

            if (dic != null && dic.ContainsKey("moreResults"))
            {
                // The top-level result was collected first, so its service wins over a duplicate
                // service in moreResults.
                var morelist = dic["moreResults"] as List<object>;
                foreach (var item in morelist)
                {
                    Dictionary<string, object> d = item as Dictionary<string, object>;
                    CollectInfo(d, rt_dic);
                }
            }

            return rt_dic;
        }

        //搜集符合要求的信息
        private void CollectInfo(Dictionary<string, object> dic, Dictionary<string, string> rt_dic)
        {
            // A result is kept only if rc is the string "0", its operation matches the ANSWER
            // filter, and its service name is not yet present.
            if (dic != null && dic.ContainsKey("rc") && rc_errorCode(dic["rc"].ToString())
                && dic.ContainsKey("operation") && op_option(dic["operation"].ToString())
                && !rt_dic.ContainsKey(dic["service"].ToString()))
            {
                // Keyed by service; a later result with a service already held is skipped.
                rt_dic.Add(dic["service"].ToString(), GetText(dic, dic["operation"].ToString()));
            }
        }

        private bool rc_errorCode(string rc)
        {
            if (rc == "0")
                return true;
            else
                return false;
        }

        private bool op_option(string op)
        {
            if (op == operation.ToString())
                return true;
            else
                return false;
        }

        //获取数据
        private string GetText(Dictionary<string, object> dic, string op)
        {
            if (op == Operation.ANSWER.ToString())
            {
                // Reads answer.text from the result object; any operation other than ANSWER yields
                // null.
                Dictionary<string, object> answer = dic["answer"] as Dictionary<string, object>;
                return answer["text"].ToString();
            }
            return null;
        }

        private void OnDestroy()
        {
            // Stops a search still in flight when the component is destroyed, so the thread does
            // not outlive it.
            if (m_Thread != null && m_Thread.IsAlive)
            {
                m_Thread.Abort();
                m_Thread = null;
            }
        }
    }
}
