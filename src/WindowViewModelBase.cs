/*
 * Abstract base for child-window view models; it forwards the model to ViewModelBase and also
 * assigns it to model.
 */
using System.Windows.Controls;

namespace MineRel
{
    /// <summary>
    /// 子ウィンドウの基底クラス：新規にViewModelを作る際に必ず継承する
    /// </summary>
    public abstract class WindowViewModelBase : ViewModelBase
    {
        /// <summary>
        /// コンストラクタ：継承したサブクラス側でモデルを渡す必要がある
        /// </summary>
        /// <param name="sourceModel"></param>
        public WindowViewModelBase(ModelBase sourceModel) : base(sourceModel)
        {
            model = sourceModel;
        }
    }
}
