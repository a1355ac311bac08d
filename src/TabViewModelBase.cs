/*
 * Base for tab view models: holds the tab's TabType, a bindable TabSelectable flag that starts
 * true, and IsInputChanged, which reports the model's IsDirty state.
 */
using System.Security.Cryptography;

namespace MineRel
{
    //======================================================================//
    //	タブViewModel規定クラス			                                    //
    //======================================================================//
    public abstract class TabViewModelBase : ViewModelBase
    {
        //*****************************************************************//
        //  プロパティ                                 					   //
        //*****************************************************************//
        //-------------------//
        //  タブ選択可否     //
        //-------------------//
        public bool TabSelectable 
        { 
            get { return _TabSelectable; }
            set { _TabSelectable = value; OnPropertyChanged("TabSelectable"); }
        }
		/// <summary>
		/// Defaults to true, so a tab is selectable until TabSelectable is set to false.
		/// </summary>
		protected bool _TabSelectable { get; set; } = true;

        public TabType TabType { get; }

        //*****************************************************************//
        //  コンストラクタ                                                 //
        //*****************************************************************//
        public TabViewModelBase(TabType t, ModelBase sourceModel) :
            base(sourceModel)
        {
            // TabType is get-only, so this constructor is the only place it is assigned.
            this.TabType = t;

			//基底ViewModelBaseが保持する原器の代入
            model = sourceModel;
        }

        //*****************************************************************//
        //  画面項目情報比較	                                               //
        //*****************************************************************//
        public bool IsInputChanged
        {
            get
            {
                // A direct cast: the model must be an ALVERO010Model, or reading this property
                // throws.
                return ((ALVERO010Model)this.model).IsDirty;
            }
            // The setter ignores the assigned value and only raises OnPropertyChanged. Assigning
            // anything makes bindings re-read the getter, which reads IsDirty from the model.
            set
            {
                OnPropertyChanged("IsInputChanged");
             }
        }
    }
}
