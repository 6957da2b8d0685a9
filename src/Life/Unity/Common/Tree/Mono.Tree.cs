using System;
using Common.Tree;
using Common.Tree.Base;

namespace Life.Unity.Common.Tree
{
    /// <summary>
    /// 행동 트리 엔진 간략화:
    /// 행동트리의 기본 뼈대인 Leaf, Composite를 엔진의 백엔드에서 실행 시킵니다.
    /// </summary>
    public sealed class TreeExecuter
    {
	    public Composite<object> Composite { get; private set; }
        public TreeExecuter(Composite<object> composite)
	    {
		    // The null check here lets Exec call Judge without checking again.
		    if (null == composite)
		    {
			    throw new System.ArgumentNullException(tr.ARGUMENT_COMPOSITE);	
		    }

		    Composite = composite;
	    }

	    /// <summary>
	    /// 액션 트리 작업을 실행 하려면 context 파라메터를 Leaf로 넘겨줍니다.
	    /// </summary>
		public void Exec(object context)
	    {
		    Composite<object> compositeTree = Composite;

		    // Every call passes the context through the same composite tree, and the run happens
		    // synchronously on the calling thread.
		    compositeTree.Tick(context);
	    }
    }
}
