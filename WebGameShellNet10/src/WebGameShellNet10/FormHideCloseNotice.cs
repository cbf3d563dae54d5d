using System.Windows.Forms;

namespace WebGameShellNet10
{
    /// <summary>
    /// 关闭提示窗口
    /// </summary>
    public class FormHideCloseNotice : Form
    {
    }
}
