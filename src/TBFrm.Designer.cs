using System.Threading;
using System.Windows.Forms;

namespace ZBTools
{
    partial class TBFrm
    {
        private sealed class MakePdfState
        {
            public string strDstWord;

            public string strDstPdf;

            public TBFrm form;

            public MakePdfState()
            {
            }

            public void Run(FrmProgressBar fpb)
            {
                fpb.MaxValue = 100;
                fpb.MinValue = 0;
                fpb.CurrentValue = 0;
                Thread.Sleep(100);
                PDFHelper.MSWord2PDF(this.strDstWord, this.strDstPdf);
                fpb.Info = string.Format("正在生成PDF文件......\r\n{0}", this.form.g_strMakingPDF);
                for (int i = 0; i < 100; i++)
                {
                    fpb.PercentInfo = i.ToString() + "%";
                    fpb.CurrentValue = i;
                    Thread.Sleep(5);
                }
                fpb.CurrentValue = 100;
                Thread.Sleep(1000);
            }
        }
        private sealed class GenerateBidState
        {
            public System.Collections.ArrayList arrName1;

            public System.Collections.ArrayList arrValue1;

            public int[] times;

            public bool flag;

            public TBFrm form;

            public GenerateBidState()
            {
            }

            public void Run(FrmProgressBar fpb)
            {
                fpb.MaxValue = 100;
                fpb.MinValue = 0;
                fpb.CurrentValue = 0;
                Thread.Sleep(100);
                this.flag = this.form.tbBll.generateTBFile(this.arrName1, this.arrValue1, this.form.currentProject, this.times);
                fpb.Info = "正在生成标书......";
                for (int i = 0; i < 100; i++)
                {
                    fpb.PercentInfo = i.ToString() + "%";
                    fpb.CurrentValue = i;
                    Thread.Sleep(5);
                }
                fpb.CurrentValue = 100;
                Thread.Sleep(1000);
            }
        }
    }
}
