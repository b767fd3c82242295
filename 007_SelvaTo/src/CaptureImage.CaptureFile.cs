using System;

namespace SelvaTo
{
    public partial class CaptureImage
    {
        /// <summary>
        /// Opens a raw capture. A file in another format (e.g. a TIFF from the CIR loader) opens
        /// without a header and reads capture number 0.
        /// </summary>
        public unsafe CaptureImage(string path)
        {
            m_file = cCaptureFile.Open(path);
            if (m_file != null)
                m_lineIndexArray = cCaptureFile.BuildLineIndex(m_file);
        }

        ~CaptureImage()
        {
            Cleanup();
        }

        public unsafe uint GetCaptureNumber()
        {
            return m_file == null ? 0 : m_file->CaptureNumber;
        }

        private unsafe void Cleanup()
        {
            cCaptureFile.Free(m_lineIndexArray);
            m_lineIndexArray = null;
            cCaptureFile.Free(m_file);
            m_file = null;
        }
    }
}
