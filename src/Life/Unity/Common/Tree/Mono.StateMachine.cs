using System;
using System.Collections;
using System.Collections.Generic;
using Common.Tree;
using Common.Tree.Base;

namespace Life.Unity.Common.Tree
{
    /// <summary>
    /// 선후가 *있는* 큐를 지원합니다. 
    /// 하나의 실행이 완료되기 전에는 다음 요청이 실행되지 않고 큐에 쌓입니다.
    /// 큐에 쌓인 요청은 Exec를 호출할 때 하나씩 실행됩니다.
    /// </summary>
    public class QueuedTreeExecuter: IDisposable
    {
	    public delegate void OnTickFinished(QueuedTreeExecuter exec);

        private bool isActive ;
	    public bool IsActive
	    {
		    get { return isActive; }
		    private set { isActive = value; }
	    }

	    public bool IsQueueEmpty
	    {
		    get { return 0 == contextQueue.Count; }
	    }

	    readonly Queue<object> contextQueue;
        readonly OnTickFinished onTickFinishedCallback;
        readonly TreeExecuter treeExecuter;


        public QueuedTreeExecuter(TreeExecuter treeExe, OnTickFinished onFin)
	    {
	        contextQueue = new Queue<object>();
	        onTickFinishedCallback = onFin;
	        treeExecuter = treeExe;
		    IsActive = true;
	    }

	    /// <summary>
	    /// 바로 Tree 작업을 시작하고, 작업이 일그해드되기 전에는 pop이 호출되지 않는 구조의 큐입니다. 
	    /// </summary>
	    public void ExecTree(object context)
	    {
		    if (false == IsActive)
			    return; // 무시 합니다.

		    // Runs at once only when nothing is queued. The context stays in the queue during
		    // Exec, so a re-entrant ExecTree call made by the tree gets queued and does not start
		    // a second run.
		    if (IsQueueEmpty)
		    {
			    contextQueue.Enqueue(context);
			    treeExecuter.Exec(context);

			    // Removes the context that just ran. Any contexts queued during the run stay
			    // behind for Exec.
			    if (false == IsQueueEmpty)
			    {
				    // 다음 작업으로 바꿉니다.
				    contextQueue.Dequeue();
			    }

			    if (null != onTickFinishedCallback)
			    {
				    // QueueExec 의 인스턴스에 작업 여부를 물어보려면, IsQueueEmpty 를 확인하세요.
				    onTickFinishedCallback(this);
			    }
		    }
		    else
		    {
			    contextQueue.Enqueue(context);
		    }
	    }

	    public void UpdateBehaviour(object context) { ExecTree(context); }

	    /// <summary>
	    /// 큐에 저장된 Context로부터 이 그젝2해드를 시도합니다. 
	    /// </summary>
	    public void Exec()
	    {
		    if (false == IsActive)
			    return; // IsActive : false 되어있는 동안, 즉 행동 트리 종료 처리 중에는 무시 합니다.

		    if (false == IsQueueEmpty)
		    {
			    // The context is removed only after Exec returns, so new requests made while it
			    // runs keep queuing behind it.
			    treeExecuter.Exec(contextQueue.Peek());

			    contextQueue.Dequeue();

			    // QueueExec 의 인스턴스에 작업 여부를 물어보려면, IsQueueEmpty 를 확인하세요.
			    if (null != onTickFinishedCallback)
			    {
				    onTickFinishedCallback(this);
			    }
		    }
	    }

        public void Dispose()
	    {
		    // Once disposed, both ExecTree and Exec ignore every call from then on, and IsActive
		    // is never set back to true.
		    IsActive = false;
		    contextQueue.Clear();
	    }
    }
}
