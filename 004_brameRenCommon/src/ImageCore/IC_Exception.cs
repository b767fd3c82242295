/*
 * Wraps ImgCore result codes as exceptions: Check passes IC_OK through and throws an IC_Exception
 * carrying any other code, and ToString adds that code to the standard exception text.
 */
using System;
using GARTARO.C1.Common.ImageCore;

namespace brameRen.Common.ImageCore
{
    public class IC_Exception: Exception
    {
        public static ImgCore.IC_Result Check(ImgCore.IC_Result res)
        {
            if (res != ImgCore.IC_Result.IC_OK)
            {
                throw new IC_Exception(res);
            }
            return res;
        }
        public ImgCore.IC_Result Result { get; private set; }

        public IC_Exception(ImgCore.IC_Result res)
        {
            this.Result = res;
        }

        public override string ToString()
        {
            return base.ToString() + "\n IC_Result is " + this.Result;
        }
    }
}
