/*
 * Builds a tree of nodes with three-state check boxes. Checking a node pushes the same state down
 * to all its descendants, and each parent then recomputes itself from its children as checked,
 * unchecked or mixed (null), up to the root. CreateTreeWithChildre links a child to its parent and
 * sets Parent, which the upward updates need. Selecting a node also records it in
 * ToolsViewModel.currentlySelectedItem. Only IsChecked raises PropertyChanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace DriverEasyWPF.ViewModels
{
    public class DriversViewModel : NotificationObject
    {
        /// <summary>
        /// Leaves IsChecked null, unlike the three-argument constructor, which starts the node
        /// unchecked.
        /// </summary>
        public DriversViewModel()
        {
            this.Children = new List<DriversViewModel>();
        }

        /// <summary>
        /// 组装树的节点，默认未选中
        /// </summary>
        /// <param name="name"></param>
        /// <param name="diskIcon">磁盘图标</param>
        /// <param name="data">节点数据</param>
        public DriversViewModel(string name, System.Windows.Media.ImageSource diskIcon, object data)
        {
            // Parent is still null here, so the initial false state does not propagate upward.
            this.Name = name;
            this.DiskIcon = diskIcon;
            this.Data = data;
            this.IsChecked = new bool?(false);
            this.Children = new List<DriversViewModel>();
        }

        public DriversViewModel Parent //父节点
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }

        public List<DriversViewModel> Children //节点子集
        {
            get
            {
                return this.children;
            }
            set
            {
                this.children = value;
            }
        }

        public ImageSource DiskIcon //磁盘图标
        {
            get
            {
                return this.diskIcon;
            }
            set
            {
                this.diskIcon = value;
            }
        }

        public string Name //节点的文本显示
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public int Item 
        {
            get
            {
                return this.item;
            }
            set
            {
                this.item = value;
            }
        }

        public object Data //节点数据
        {
            get
            {
                return this.data;
            }
            set
            {
                this.data = value;
            }
        }

        public bool IsDriver
        {
            get
            {
                return this.isDriver;
            }
            set
            {
                this.isDriver = value;
            }
        }
        
        public bool IsExpanded //节点是否展开
        {
            get
            {
                return this.isExpanded;
            }
            set
            {
                this.isExpanded = value;
            }
        }
        /// <summary>
        /// Setting it cascades both ways through SetIsChecked, but a null (mixed) value is not
        /// pushed down to the children.
        /// </summary>
        public bool? IsChecked 
        {
            get
            {
                return this.isCheckd;
            }
            set
            {
                this.SetIsChecked(value, true, true);
            }
        }
        /// <summary>
        /// Selecting stores this node as the shared current item. Deselecting clears only this
        /// node's SelectedTreeItem and leaves the shared value pointing at the node.
        /// </summary>
        public bool IsSelected 
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.isSelected = value;
                if (this.isSelected)
                {
                    this.SelectedTreeItem = this;
                    ToolsViewModel.currentlySelectedItem = this.SelectedTreeItem;
                }
                else
                {
                    this.SelectedTreeItem = null;
                }
            }
        }

        public DriversViewModel SelectedTreeItem
        {
            get
            {
                return this.selectedTreeItem;
            }
            set
            {
                this.selectedTreeItem = value;
            }
        }

        /// <summary>
        /// Returns early when the state is unchanged, which also ends the upward recursion once an
        /// ancestor already holds the computed value. Children are updated with updateParent false,
        /// so no child re-verifies this node partway through the loop; this node then verifies its
        /// own parent once. PropertyChanged is raised after the subtree and the ancestor chain are
        /// updated.
        /// </summary>
        private void SetIsChecked(bool? isCheckd, bool updateChildren, bool updateParent)
        {
            if (isCheckd == this.isCheckd) return;
            this.isCheckd = isCheckd;
            if(updateChildren && isCheckd.HasValue && this.Children != null) this.Children.ForEach(delegate(DriversViewModel child)
            {
                child.SetIsChecked(isCheckd, true, false);
            });
            if (updateParent && this.Parent != null) this.Parent.VerifyCheckState();
            base.RaisePropertyChanged("IsChecked");
        }

        /// <summary>
        /// The result is the value all children share, or null as soon as two differ; a node with
        /// no children gets null. Example: children true, true give true, and true, false give
        /// null. It is applied with updateChildren false, since the value came from the children,
        /// while updateParent carries the change on up.
        /// </summary>
        private void VerifyCheckState()
        {
            bool? flag2 = null;
            for (int i = 0; i < Enumerable.Count<DriversViewModel>(this.Children); i++)
            {
                bool? isChecked = this.Children[i].IsChecked;
                if (i == 0)
                {
                    flag2 = isChecked;
                }
                else if (flag2 != isChecked)
                {
                    flag2 = null;
                    break;
                }
            }

            this.SetIsChecked(flag2, false, true);
        }

        /// <summary>
        /// Setting the child's IsChecked already verifies this node when the state changes. The
        /// explicit VerifyCheckState covers a child that already held that state: for example, a
        /// node constructed as false and added with false returns early in SetIsChecked.
        /// </summary>
        public void CreateTreeWithChildre(DriversViewModel children, bool? isChecked)
        {
            this.Children.Add(children);
            children.Parent = this;
            children.IsChecked = isChecked;
            this.VerifyCheckState();
        }

        public int SelectedCategoryNumber;

        private DriversViewModel parent;

        private List<DriversViewModel> children;

        private ImageSource diskIcon;

        private string name;

        private int item;

        private object data;

        public bool isDriver;

        private bool isExpanded;

        private bool? isCheckd;

        private bool isSelected;

        private DriversViewModel selectedTreeItem;

        public int SelectedFirstCategoryNumber1;

        public int SelectedFirstCategoryNumber2 = 1;
    }
}
