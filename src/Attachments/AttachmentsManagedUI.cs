/*
 * Holds notes text, an ArrayList of links and two flags as plain properties that store whatever is
 * assigned, null included; Dispose follows the usual pattern.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace Sage.Attachments
{
	public class AttachmentsManagedUI : IDisposable
  {
		public AttachmentsManagedUI()
		{
		}

    private ArrayList links;
    private string notes;
    private bool readOnly;
    /// <summary>
    /// Only callers set this; the Notes and Links setters never update it.
    /// </summary>
    private bool hasNotesOrFileLinksChanged;

    public ArrayList Links
		{
      get { return links; }
      set { links = value; }
		}

		public string Notes
		{
      get { return notes; }
      set { notes = value; }
		}

		public bool ReadOnly
		{
      get { return readOnly; }
      set { readOnly = value; }
		}

		public bool HasNotesOrFileLinksChanged
		{
      get { return hasNotesOrFileLinksChanged; }
      set { hasNotesOrFileLinksChanged = value; }
		}

    void internal_Dispose() {
    }

    /// <summary>
    /// The flag is marshalled as a one-byte boolean, and only true runs internal_Dispose.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
            if (disposing)
        internal_Dispose();
    }

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
  }
}
