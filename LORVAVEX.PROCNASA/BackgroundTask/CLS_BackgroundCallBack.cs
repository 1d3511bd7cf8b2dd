using System;
using System.Data;
using System.Threading;

namespace LORVAVEX.PROCNASA.BackgroundTask
{
    /// <summary>Runs work on a background thread and raises GralCallBack for each step it reports, on the thread that created it (the UI thread) when it has one.</summary>
    public class CLS_BackgroundCallBack
    {
        readonly SynchronizationContext m_Context = SynchronizationContext.Current;

        public event EventHandler<CLS_BackgroundResponse> GralCallBack;
        public Thread ThreadToRun { get; private set; }
        public bool CancellationPending { get; set; }

        public void RunMethod(Thread thread)
        {
            CancellationPending = false;
            ThreadToRun = thread;
            thread.IsBackground = true;
            thread.Start();
        }

        public void FireEvent(CLS_BackgroundResponseInfo info)
        {
            var e = new CLS_BackgroundResponse { Response = info };
            if (m_Context != null) m_Context.Send(_ => GralCallBack?.Invoke(this, e), null);
            else GralCallBack?.Invoke(this, e);
        }
    }

    public class CLS_BackgroundResponse : EventArgs
    {
        public CLS_BackgroundResponseInfo Response { get; set; }
    }

    /// <summary>One step of background work: StepCustom names it, the other members carry its data.</summary>
    public class CLS_BackgroundResponseInfo
    {
        public string StepCustom { get; set; }
        public string MssgGral { get; set; }
        public string MssgDet { get; set; }
        public string MssgError { get; set; }
        public string StrValue { get; set; }
        public int IntValue { get; set; }
        public bool BoolValue { get; set; }
        public DataTable TableValue { get; set; }
        public object Obj { get; set; }
    }
}
