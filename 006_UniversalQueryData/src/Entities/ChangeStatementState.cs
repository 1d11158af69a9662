/*
 * Describes a pending change to one claim. Read-only properties pass straight through to the
 * wrapped ClaimBodyData, and Owner holds the supplied user. Fluent methods record the requested
 * next status, comments and marks, response payload, Region/Raion move, send flag, response status
 * and attached file. Each method returns the same instance so calls can be chained, and each
 * lazily creates the nested Status or FileContents object it touches. Order matters, because
 * InitDetails overwrites values set by earlier calls. Nothing here writes back to the wrapped
 * claim; the results live only in NextStatus, NextReRa, Sended, ResponseStatus and AttachedFile.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using JetBrains.Annotations;
using UniversalQuery.Framework.Exchange;

namespace UniversalQuery.Data.Entities
{
  public class ChangeStatementState
  {
    /// <summary>
    /// Marker that InitDetails stores as the next status comment when details are reset.
    /// </summary>
    public static readonly string LeaveComment = "@leave@";
    /// <summary>
    /// Holds 1024 copies of '0', the same char as MarkTypes.Empy. InitDetails uses it as the reset
    /// value for NextStatus.Mark.
    /// </summary>
    public static readonly string EmptyDocumentMarks = new string('0', 1024);
    private readonly ClaimBodyData _claimBody;

    public string Type
    {
      get
      {
        return _claimBody.ClaimType;
      }
    }

    public string Code
    {
      get
      {
        return _claimBody.ClaimMethodCode;
      }
    }

    public long ID
    {
      get
      {
        return _claimBody.ID;
      }
    }

    /// <summary>
    /// Widens the claim's int Version to long.
    /// </summary>
    public long Version
    {
      get
      {
        return _claimBody.Version;
      }
    }

    public string Snils
    {
      get
      {
        return _claimBody.Snils;
      }
    }

    public XmlDocument Body
    {
      get
      {
        return _claimBody.Body;
      }
    }

    public SysUserData Owner { get; private set; }

    public int CurrentState
    {
      get
      {
        return _claimBody.Status;
      }
    }

    /// <summary>
    /// Keeps a reference to claimBody, so the pass-through properties reflect later edits to that
    /// object. The NotNull marks are analysis hints and are not checked at runtime.
    /// </summary>
    public ChangeStatementState([NotNull]ClaimBodyData claimBody, [NotNull]SysUserData owner)
    {
      _claimBody = claimBody;
      Owner = owner;
    }

    /// <summary>
    /// Stays null until ToStatus, InitDetails, SetDetails or SetResponse first creates it.
    /// </summary>
    public Status NextStatus { get; private set; }

    public ReRaState NextReRa { get; private set; }
    /// <summary>
    /// Stays null until InitDetails sets it to false or Send sets it to true.
    /// </summary>
    public bool? Sended { get; private set; }
    /// <summary>
    /// Stays null until ToResponse is called.
    /// </summary>
    public ResponseEnum? ResponseStatus { get; private set; }
    public FileContents AttachedFile { get; private set; }

    /// <summary>
    /// Sets only the status number; comments, marks and response data already on NextStatus stay as
    /// they are.
    /// </summary>
    public ChangeStatementState ToStatus(int statusInt)
    {
      if (NextStatus == null)
        NextStatus = new Status();
      NextStatus.StatusInt = statusInt;
      return this;
    }

    /// <summary>
    /// Resets details to defaults: the leave marker as comment, all-'0' marks, no buffer, no file
    /// name, not sent, and an attachment with every field null. Calling it after SetDetails,
    /// SetResponse, Send or AddOneFile discards what they set.
    /// </summary>
    public ChangeStatementState InitDetails()
    {
      if (NextStatus == null)
        NextStatus = new Status();
      NextStatus.Comments = LeaveComment;
      NextStatus.Mark = EmptyDocumentMarks;
      // Assigning null through the Buffer setter also clears NextStatus.Md5.
      NextStatus.Buffer = null;
      NextStatus.FileName = null;
      Sended = false;

      if (AttachedFile == null)
        AttachedFile = new FileContents();
      AttachedFile.FileName = null;
      AttachedFile.Body = null;
      AttachedFile.Md5Bytes = null;
      return this;
    }

    public ChangeStatementState SetDetails(string comments, string mark)
    {
      if (NextStatus == null)
        NextStatus = new Status();
      NextStatus.Comments = comments;
      NextStatus.Mark = mark;
      return this;
    }

    /// <summary>
    /// Assigning Buffer recomputes NextStatus.Md5 from these bytes. A fileName that is empty reads
    /// back as the default name.
    /// </summary>
    public ChangeStatementState SetResponse([NotNull]byte[] buffer, [NotNull]string fileName)
    {
      if (NextStatus == null)
        NextStatus = new Status();
      NextStatus.Buffer = buffer;
      NextStatus.FileName = fileName;
      return this;
    }

    /// <summary>
    /// Replaces any earlier move with a new ReRaState; rai may be null to request a region only.
    /// </summary>
    public ChangeStatementState ToMove(int reg, int? rai)
    {
      NextReRa = new ReRaState
      {
        Region = reg,
        Raion = rai
      };
      return this;
    }

    public ChangeStatementState Send()
    {
      Sended = true;
      return this;
    }

    public ChangeStatementState ToResponse(ResponseEnum responseStatus)
    {
      ResponseStatus = responseStatus;
      return this;
    }

    /// <summary>
    /// Overwrites any previous attachment. The MD5 is computed from the given bytes, and a null
    /// body leaves Md5Bytes null; an empty array still gets the hash of zero bytes.
    /// </summary>
    public ChangeStatementState AddOneFile(string fileName, byte[] fileContents)
    {
      if (AttachedFile == null)
        AttachedFile = new FileContents();
      AttachedFile.FileName = fileName;
      AttachedFile.Body = fileContents;
      if (AttachedFile.Body != null)
        using (var md5 = MD5.Create())
          AttachedFile.Md5Bytes = md5.ComputeHash(AttachedFile.Body);
      else
        AttachedFile.Md5Bytes = null;
      return this;
    }

    /// <summary>
    /// Holds the next status values for the claim. Md5 is derived from Buffer and changes only
    /// through the Buffer setter.
    /// </summary>
    public class Status
    {
      private byte[] _buffer;
      private string _fileName;

      public int StatusInt { get; set; }

      public string Comments { get; set; }
      public string Mark { get; set; }

      public byte[] Buffer
      {
        get
        {
          return _buffer;
        }
        set
        {
          _buffer = value;
          // Cleared first, so a null buffer leaves no hash left over from an earlier value.
          Md5 = null;
          if (_buffer != null)
            using (var md5 = MD5.Create())
              Md5 = md5.ComputeHash(_buffer);
        }
      }

      public byte[] Md5 { get; private set; }

      public string FileName
      {
        get
        {
          // Null or empty names read back as "response.raw", while the stored value stays as it
          // was set.
          return string.IsNullOrEmpty(_fileName) ? "response.raw" : _fileName;
        }
        set
        {
          _fileName = value;
        }
      }

      /// <summary>
      /// Returns only the status number, so comments and marks do not appear.
      /// </summary>
      public override string ToString()
      {
        return StatusInt.ToString();
      }
    }

    /// <summary>
    /// Target Region and optional Raion for a move requested through ToMove.
    /// </summary>
    public class ReRaState
    {
      public int Region;
      public int? Raion;
    }

    /// <summary>
    /// Attachment recorded by AddOneFile. Only AddOneFile fills Md5Bytes, so writing Body directly
    /// does not update the hash.
    /// </summary>
    public class FileContents
    {
      public string FileName;
      public byte[] Body;
      public byte[] Md5Bytes;
    }
  }
}
