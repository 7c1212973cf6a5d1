#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
namespace FaxGrpc {

  /// <summary>Holder for reflection information of the fax service schema</summary>
  public static class FaxgrpcserviceReflection {

    #region Descriptor
    /// <summary>File descriptor for the fax service schema</summary>
    public static pbr::FileDescriptor Descriptor {
      // The getter only returns the field, but reading it from anywhere first runs the static
      // constructor. That means the descriptor is fully built before any caller sees it, and every
      // later read returns the same instance.
      get { return descriptor; }
    }
    /// <summary>
    /// This is assigned exactly once, in the static constructor, and never changed afterwards. The
    /// runtime's type-initialisation lock guards that single assignment, so concurrent first
    /// readers never see a half-built descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The static constructor runs once per application domain, on first use of this class. If it
    /// throws, the runtime caches a TypeInitializationException and rethrows it on every later
    /// access. After that, no message type in this schema can be parsed or described for the life
    /// of the process. Any change to the bytes or to the type list below should therefore be tested
    /// by touching Descriptor at least once at startup.
    /// </summary>
    static FaxgrpcserviceReflection() {
      // The Base64 text is a serialized schema description, split into string chunks and joined
      // before decoding. The chunk boundaries carry no meaning; only the concatenated whole must
      // be valid Base64. Changing a single character corrupts either the decoding or the later
      // schema parse, and both failures surface only at type initialisation. The decoded bytes and
      // the type list passed below describe the same messages. They must always be changed
      // together, never one without the other.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChtQcm90b3MvZmF4Z3JwY3NlcnZpY2UucHJvdG8SB0ZheEdycGMaH2dvb2ds",
            "ZS9wcm90b2J1Zi90aW1lc3RhbXAucHJvdG8iCwoJR3JwY0VtcHR5IjwKCkdy",
            "cGNTdGF0dXMSDwoHc3VjY2VzcxgBIAEoCBIMCgRjYWxsGAIgASgJEg8KB21l",
            "c3NhZ2UYAyABKAkiKgoLR3JwY1NldHRpbmcSDAoEbmFtZRgBIAEoCRINCgV2",
            "YWx1ZRgCIAEoCSKdAgoNR3JwY0ZheFJlY29yZBIOCgZzdGF0dXMYASABKAkS",
            "DwoHam9iZmlsZRgCIAEoCRIvCgtwcm9jZXNzdGltZRgDIAEoCzIaLmdvb2ds",
            "ZS5wcm90b2J1Zi5UaW1lc3RhbXASDQoFcGFnZXMYBCABKAUSGQoRaXNSZWNp",
            "cGllbnRzRXJyb3IYBSABKAUSDgoGZmF4UG9zGAYgASgFEi0KCnJlY2lwaWVu",
            "dHMYByADKAsyGS5GYXhHcnBjLkdycGNGYXhSZWNpcGllbnQSEAoIYWxsRmF4",
            "Tm8YCCABKAkSEgoKYWxsRmF4TmFtZRgJIAEoCRISCgpBbGxGYXhGaWxlGAog",
            "ASgJEhcKD0FsbERpc3BsYXlGYXhObxgLIAEoCSIvChBHcnBjRmF4UmVjaXBp",
            "ZW50EgwKBG5hbWUYASABKAkSDQoFZmF4bm8YAiABKAkiGQoKR3JwY0ZheEpv",
            "YhILCgNqb2IYASABKAkiPAoNR3JwY0ZheEpvYkFjaxIOCgZzdGF0dXMYASAB",
            "KAgSDAoEbmFtZRgCIAEoCRINCgVlcnJvchgDIAEoCSI5Cg1HcnBjRmlsZUNo",
            "dW5rEgwKBG5hbWUYASABKAkSDAoEcGF0aBgCIAEoCRIMCgRkYXRhGAMgASgJ",
            "Ik0KEEdycGNGaWxlQ2h1bmtBY2sSDgoGc3RhdHVzGAEgASgIEgwKBG5hbWUY",
            "AiABKAkSDAoEcGF0aBgDIAEoCRINCgVlcnJvchgEIAEoCSLUAwoRR3JwY0Zh",
            "eEZ1bGxSZWNvcmQSDgoGc3RhdHVzGAEgASgJEg8KB2pvYmZpbGUYAiABKAkS",
            "MAoMY3JlYXRpb250aW1lGAMgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVz",
            "dGFtcBIvCgtwcm9jZXNzdGltZRgEIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5U",
            "aW1lc3RhbXASDQoFcGFnZXMYBSABKAUSDQoFcmVmbm8YBiABKAkSFwoPc3Vi",
            "bWlzc2lvbkVycm9yGAcgASgJEhkKEWlzUmVjaXBpZW50c0Vycm9yGAggASgF",
            "Eg4KBmZheFBvcxgJIAEoBRITCgtjb3ZlcnBhZ2VpZBgKIAEoCRIVCg1jb3Zl",
            "cnBhZ2Vmcm9tGAsgASgJEhgKEGNvdmVycGFnZXN1YmplY3QYDCABKAkSGAoQ",
            "Y292ZXJwYWdlbWVzc2FnZRgNIAEoCRIVCg13YXRjaGVkZm9sZGVyGA4gASgJ",
            "EjMKCnJlY2lwaWVudHMYDyADKAsyHy5GYXhHcnBjLkdycGNGYXhSZWNpcGll",
            "bnREZXRhaWwSLQoJZG9jdW1lbnRzGBAgAygLMhouRmF4R3JwYy5HcnBjRmF4",
            "RmlsZURldGFpbCKkAQoWR3JwY0ZheFJlY2lwaWVudERldGFpbBIMCgRuYW1l",
            "GAEgASgJEg0KBWZheG5vGAIgASgJEg4KBnN0YXR1cxgDIAEoCRINCgVlcnJv",
            "chgEIAEoCRIxCg1jb21wbGF0ZWR0aW1lGAUgASgLMhouZ29vZ2xlLnByb3Rv",
            "YnVmLlRpbWVzdGFtcBINCgVwYWdlcxgGIAEoBRIMCgRjc2lkGAcgASgJIj0K",
            "EUdycGNGYXhGaWxlRGV0YWlsEgwKBG5hbWUYASABKAkSDAoEcGFnZRgCIAEo",
            "CRIMCgRwYXRoGAMgASgJIjIKFEdycGNGYXhXYXRjaGVkRm9sZGVyEgwKBG5h",
            "bWUYASABKAkSDAoEcGF0aBgCIAEoCSJTCgxHcnBjVXNlckluZm8SEAoIdXNl",
            "cm5hbWUYASABKAkSEAoIZnVsbG5hbWUYAiABKAkSDQoFZW1haWwYAyABKAkS",
            "EAoIcGFnZXNpemUYBCABKAkiXgoNR3JwY1VzZXJJbmZvUhIjCgZzdGF0dXMY",
            "ASABKAsyEy5GYXhHcnBjLkdycGNTdGF0dXMSKAoEaW5mbxgCIAEoCzIaLkZh",
            "eEdycGMuR3JwY0dldFVzZXJSZXN1bHQiXAoUR3JwY1N1YnNjcmlwdGlvbkRh",
            "dGESEQoJQWNjb3VudE5vGAEgASgJEhkKEUN1cnJlbnRDdXRPZmZEYXRlGAIg",
            "ASgFEhYKDlNlcnZpY2VFbmREYXRlGAMgASgFIsACCglHcnBjUXVvdGESGgoS",
            "RnJlZVBhZ2VzQXZhaWxhYmxlGAEgASgFEiQKHEZyZWVQYWdlc0F2YWlsYWJs",
            "ZVZhbGlkVW50aWwYAiABKAUSHAoURnJlZUNyZWRpdHNBdmFpbGFibGUYAyAB",
            "KAUSJgoeRnJlZUNyZWRpdHNBdmFpbGFibGVWYWxpZFVudGlsGAQgASgFEhkK",
            "EUZyZWVDcmVkaXRzUGVyaW9kGAUgASgJEhkKEU5vbkV4cGlyZWRDcmVkaXRz",
            "GAYgASgFEhMKC1BhaWRDcmVkaXRzGAcgASgFEhMKC0dpZnRDcmVkaXRzGAgg",
            "ASgFEhYKDlNob3dQb3J0YWxMaW5rGAkgASgIEjMKDFN1YnNjcmlwdGlvbhgK",
            "IAEoCzIdLkZheEdycGMuR3JwY1N1YnNjcmlwdGlvbkRhdGEiVAoKR3JwY1F1",
            "b3RhUhIjCgZzdGF0dXMYASABKAsyEy5GYXhHcnBjLkdycGNTdGF0dXMSIQoF",
            "cXVvdGEYAiABKAsyEi5GYXhHcnBjLkdycGNRdW90YSIjChNHcnBjQ292ZXJQ",
            "YWdlUmVjb3JkEgwKBG5hbWUYASABKAkiIgoSR3JwY0NvdmVyUGFnZUltYWdl",
            "EgwKBGJvZHkYASABKAkiIAoNR3JwY1ByaWNlRGF0YRIPCgdjb250ZW50GAEg",
            "ASgJIiEKDkdycGNSZXBvcnREYXRhEg8KB2NvbnRlbnQYASABKAkiJgoTR3Jw",
            "Y1B1cmdlRGF0YVBlcmlvZBIPCgdjb250ZW50GAEgASgFIjwKGEdycGNUcmFu",
            "c2ZlckNyZWRpdFJlcXVzdBIQCghVc2VyTmFtZRgBIAEoCRIOCgZDcmVkaXQY",
            "AiABKAEilAEKFEdycGNVc2VyTG9naW5SZXFEYXRhEhMKC0FjY291bnRUeXBl",
            "GAEgASgJEg8KB0xvZ2luSUQYAiABKAkSDQoFRW1haWwYAyABKAkSDwoHSURU",
            "b2tlbhgEIAEoCRITCgtEaXNwbGF5TmFtZRgFIAEoCRIPCgdVc2VyVUlEGAYg",
            "ASgJEhAKCFBob3RvVXJsGAcgASgJInsKE0dycGNVc2VyTG9naW5SZXN1bHQS",
            "EAoIU2lnbkluT24YASABKAMSIQoFUXVvdGEYAiABKAsyEi5GYXhHcnBjLkdy",
            "cGNRdW90YRIvCgtVc2VyRGV0YWlscxgDIAEoCzIaLkZheEdycGMuR3JwY0dl",
            "dFVzZXJSZXN1bHQiTgoVR3JwY1VzZXJMb2dvdXRSZXFEYXRhEhMKC0FjY291",
            "bnRUeXBlGAEgASgJEg8KB0xvZ2luSUQYAiABKAkSDwoHVXNlclVJRBgDIAEo",
            "CSJECg9HcnBjVXNlclNldHRpbmcSEAoIRnVsbE5hbWUYASABKAkSDQoFRW1h",
            "aWwYAiABKAkSEAoIUGFnZVNpemUYAyABKAkicAoRR3JwY1VzZXJMb2dpbkRh",
            "dGESEwoLQWNjb3VudFR5cGUYASABKAkSEwoLRGlzcGxheU5hbWUYAiABKAkS",
            "DQoFRW1haWwYAyABKAkSDwoHTG9naW5JRBgEIAEoCRIRCglMb2dpbk5hbWUY",
            "BSABKAki/AEKEUdycGNHZXRVc2VyUmVzdWx0EiIKGkZpcnN0UHVyY2hhc2VC",
            "b251c1JlZGVlbWVkGAEgASgIEhwKFEVuYWJsZVNoYXJlUHJvbW9Db2RlGAIg",
            "ASgIEh0KFUVuYWJsZVJlZGVlbVByb21vQ29kZRgDIAEoCBIQCghVc2VybmFt",
            "ZRgEIAEoCRIuCgxVc2VyU2V0dGluZ3MYBSABKAsyGC5GYXhHcnBjLkdycGNV",
            "c2VyU2V0dGluZxIZChFQcm9tcHRMb2dpblRvRWFybhgGIAEoCBIpCgVMb2dp",
            "bhgHIAEoCzIaLkZheEdycGMuR3JwY1VzZXJMb2dpbkRhdGEiSgoRVXNlckxv",
            "Z291dFJlcURhdGESEwoLQWNjb3VudFR5cGUYASABKAkSDwoHTG9naW5JRBgC",
            "IAEoCRIPCgdVc2VyVUlEGAMgASgJIn4KFEdycGNVc2VyTG9nb3V0UmVzdWx0",
            "EhIKCkxvZ291dERhdGUYASABKAUSIQoFUXVvdGEYAiABKAsyEi5GYXhHcnBj",
            "LkdycGNRdW90YRIvCgtVc2VyRGV0YWlscxgDIAEoCzIaLkZheEdycGMuR3Jw",
            "Y0dldFVzZXJSZXN1bHQibQoXR3JwY0RlbGV0ZUFjY291bnRSZXN1bHQSIQoF",
            "UXVvdGEYASABKAsyEi5GYXhHcnBjLkdycGNRdW90YRIvCgtVc2VyRGV0YWls",
            "cxgCIAEoCzIaLkZheEdycGMuR3JwY0dldFVzZXJSZXN1bHQiOgoSR3JwY1Vz",
            "ZXJMb2dvdXREYXRhEhMKC0FjY291bnRUeXBlGAEgASgJEg8KB0xvZ2luSUQY",
            "AiABKAkiLgoNR3JwY0Vycm9ySW5mbxIMCgRDb2RlGAEgASgJEg8KB01lc3Nh",
            "Z2UYAiABKAkiXAoTR3JwY0VGYXhXZWJSZXNwb25zZRIPCgdTdWNjZXNzGAEg",
            "ASgIEiYKBkVycm9ycxgCIAMoCzIWLkZheEdycGMuR3JwY0Vycm9ySW5mbxIM",
            "CgREYXRhGAMgASgJIi4KHkdycGNXZWJQb3J0YWxMb2dpblVybFBhcmFtZXRl",
            "chIMCgRWaWV3GAEgASgJMvsPCg5GYXhHcnBjU2VydmljZRJNChBHZXRBbGxG",
            "YXhSZWNvcmRzEh0uRmF4R3JwYy5HcnBjRmF4V2F0Y2hlZEZvbGRlchoWLkZh",
            "eEdycGMuR3JwY0ZheFJlY29yZCIAMAESRQoQR2V0RmF4RnVsbFJlY29yZBIT",
            "LkZheEdycGMuR3JwY0ZheEpvYhoaLkZheEdycGMuR3JwY0ZheEZ1bGxSZWNv",
            "cmQiABI6CglTdWJtaXRKb2ISEy5GYXhHcnBjLkdycGNGYXhKb2IaFi5GYXhH",
            "cnBjLkdycGNGYXhKb2JBY2siABJDCgp1cGxvYWRGaWxlEhYuRmF4R3JwYy5H",
            "cnBjRmlsZUNodW5rGhkuRmF4R3JwYy5HcnBjRmlsZUNodW5rQWNrIgAoARJQ",
            "ChdHZXRBbGxGYXhXYXRjaGVkRm9sZGVycxISLkZheEdycGMuR3JwY0VtcHR5",
            "Gh0uRmF4R3JwYy5HcnBjRmF4V2F0Y2hlZEZvbGRlciIAMAESUQoYR2V0Rmls",
            "ZUZheFdhdGNoZWRGb2xkZXJzEhIuRmF4R3JwYy5HcnBjRW1wdHkaHS5GYXhH",
            "cnBjLkdycGNGYXhXYXRjaGVkRm9sZGVyIgAwARJbChdBZGRGaWxlRmF4V2F0",
            "Y2hlZEZvbGRlchIdLkZheEdycGMuR3JwY0ZheFdhdGNoZWRGb2xkZXIaHS5G",
            "YXhHcnBjLkdycGNGYXhXYXRjaGVkRm9sZGVyIgAwARJeChpSZW1vdmVGaWxl",
            "RmF4V2F0Y2hlZEZvbGRlchIdLkZheEdycGMuR3JwY0ZheFdhdGNoZWRGb2xk",
            "ZXIaHS5GYXhHcnBjLkdycGNGYXhXYXRjaGVkRm9sZGVyIgAwARI9Cg9EZWxl",
            "dGVGYXhSZWNvcmQSEy5GYXhHcnBjLkdycGNGYXhKb2IaEy5GYXhHcnBjLkdy",
            "cGNTdGF0dXMiABJBCgtHZXRVc2VySW5mbxISLkZheEdycGMuR3JwY0VtcHR5",
            "GhwuRmF4R3JwYy5HcnBjRUZheFdlYlJlc3BvbnNlIgASRAoLU2V0VXNlcklu",
            "Zm8SFS5GYXhHcnBjLkdycGNVc2VySW5mbxocLkZheEdycGMuR3JwY0VGYXhX",
            "ZWJSZXNwb25zZSIAEjcKCkdldEJhbGFuY2USEi5GYXhHcnBjLkdycGNFbXB0",
            "eRoTLkZheEdycGMuR3JwY1F1b3RhUiIAEjwKDEdldFByaWNlRGF0YRISLkZh",
            "eEdycGMuR3JwY0VtcHR5GhYuRmF4R3JwYy5HcnBjUHJpY2VEYXRhIgASUAoR",
            "R2V0Q292ZXJQYWdlSW1hZ2USHC5GYXhHcnBjLkdycGNDb3ZlclBhZ2VSZWNv",
            "cmQaGy5GYXhHcnBjLkdycGNDb3ZlclBhZ2VJbWFnZSIAEk4KFkdldENvdmVy",
            "UGFnZUxvY2FsZUxpc3QSEi5GYXhHcnBjLkdycGNFbXB0eRocLkZheEdycGMu",
            "R3JwY0NvdmVyUGFnZVJlY29yZCIAMAESQQoRR2V0Q3VycmVudFNldHRpbmcS",
            "FC5GYXhHcnBjLkdycGNTZXR0aW5nGhQuRmF4R3JwYy5HcnBjU2V0dGluZyIA",
            "El8KHUdldEFsbENvdmVyUGFnZUxpc3RGcm9tTG9jYWxlEhwuRmF4R3JwYy5H",
            "cnBjQ292ZXJQYWdlUmVjb3JkGhwuRmF4R3JwYy5HcnBjQ292ZXJQYWdlUmVj",
            "b3JkIgAwARJAChFTZXRDdXJyZW50U2V0dGluZxIULkZheEdycGMuR3JwY1Nl",
            "dHRpbmcaEy5GYXhHcnBjLkdycGNTdGF0dXMiABJNChVHZXRUcmFuc21pc3Np",
            "b25SZXBvcnQSFy5GYXhHcnBjLkdycGNSZXBvcnREYXRhGhcuRmF4R3JwYy5H",
            "cnBjUmVwb3J0RGF0YSIAMAESSAoSR2V0UHVyZ2VEYXRhUGVyaW9kEhIuRmF4",
            "R3JwYy5HcnBjRW1wdHkaHC5GYXhHcnBjLkdycGNQdXJnZURhdGFQZXJpb2Qi",
            "ABJJChJTZXRQdXJnZURhdGFQZXJpb2QSHC5GYXhHcnBjLkdycGNQdXJnZURh",
            "dGFQZXJpb2QaEy5GYXhHcnBjLkdycGNTdGF0dXMiABJKCg5UcmFuc2ZlckNy",
            "ZWRpdBIhLkZheEdycGMuR3JwY1RyYW5zZmVyQ3JlZGl0UmVxdXN0GhMuRmF4",
            "R3JwYy5HcnBjUXVvdGFSIgASRwoGU2lnbmluEh0uRmF4R3JwYy5HcnBjVXNl",
            "ckxvZ2luUmVxRGF0YRocLkZheEdycGMuR3JwY0VGYXhXZWJSZXNwb25zZSIA",
            "EkYKB1NpZ25vdXQSGy5GYXhHcnBjLkdycGNVc2VyTG9nb3V0RGF0YRocLkZh",
            "eEdycGMuR3JwY0VGYXhXZWJSZXNwb25zZSIAEkMKDURlbGV0ZUFjY291bnQS",
            "Ei5GYXhHcnBjLkdycGNFbXB0eRocLkZheEdycGMuR3JwY0VGYXhXZWJSZXNw",
            "b25zZSIAEkIKDEdldFVzZXJRdW90YRISLkZheEdycGMuR3JwY0VtcHR5Ghwu",
            "RmF4R3JwYy5HcnBjRUZheFdlYlJlc3BvbnNlIgASXwoUR2V0V2ViUG9ydGFs",
            "TG9naW5VcmwSJy5GYXhHcnBjLkdycGNXZWJQb3J0YWxMb2dpblVybFBhcmFt",
            "ZXRlchocLkZheEdycGMuR3JwY0VGYXhXZWJSZXNwb25zZSIAQj4KH2lvLmdy",
            "cGMuZXhhbXBsZXMuZmF4Z3JwY3NlcnZpY2VCE0ZheEdycGNTZXJ2aWNlUHJv",
            "dG9QAaICA1JUR2IGcHJvdG8z"));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcEmpty), global::FaxGrpc.GrpcEmpty.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcStatus), global::FaxGrpc.GrpcStatus.Parser, new[]{ "Success", "Call", "Message" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcSetting), global::FaxGrpc.GrpcSetting.Parser, new[]{ "Name", "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcFaxRecord), global::FaxGrpc.GrpcFaxRecord.Parser, new[]{ "Status", "Jobfile", "Processtime", "Pages", "IsRecipientsError", "FaxPos", "Recipients", "AllFaxNo", "AllFaxName", "AllFaxFile", "AllDisplayFaxNo" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcFaxRecipient), global::FaxGrpc.GrpcFaxRecipient.Parser, new[]{ "Name", "Faxno" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcFaxJob), global::FaxGrpc.GrpcFaxJob.Parser, new[]{ "Job" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcFaxJobAck), global::FaxGrpc.GrpcFaxJobAck.Parser, new[]{ "Status", "Name", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcFileChunk), global::FaxGrpc.GrpcFileChunk.Parser, new[]{ "Name", "Path", "Data" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcFileChunkAck), global::FaxGrpc.GrpcFileChunkAck.Parser, new[]{ "Status", "Name", "Path", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcFaxFullRecord), global::FaxGrpc.GrpcFaxFullRecord.Parser, new[]{ "Status", "Jobfile", "Creationtime", "Processtime", "Pages", "Refno", "SubmissionError", "IsRecipientsError", "FaxPos", "Coverpageid", "Coverpagefrom", "Coverpagesubject", "Coverpagemessage", "Watchedfolder", "Recipients", "Documents" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcFaxRecipientDetail), global::FaxGrpc.GrpcFaxRecipientDetail.Parser, new[]{ "Name", "Faxno", "Status", "Error", "Complatedtime", "Pages", "Csid" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcFaxFileDetail), global::FaxGrpc.GrpcFaxFileDetail.Parser, new[]{ "Name", "Page", "Path" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcFaxWatchedFolder), global::FaxGrpc.GrpcFaxWatchedFolder.Parser, new[]{ "Name", "Path" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcUserInfo), global::FaxGrpc.GrpcUserInfo.Parser, new[]{ "Username", "Fullname", "Email", "Pagesize" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcUserInfoR), global::FaxGrpc.GrpcUserInfoR.Parser, new[]{ "Status", "Info" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcSubscriptionData), global::FaxGrpc.GrpcSubscriptionData.Parser, new[]{ "AccountNo", "CurrentCutOffDate", "ServiceEndDate" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcQuota), global::FaxGrpc.GrpcQuota.Parser, new[]{ "FreePagesAvailable", "FreePagesAvailableValidUntil", "FreeCreditsAvailable", "FreeCreditsAvailableValidUntil", "FreeCreditsPeriod", "NonExpiredCredits", "PaidCredits", "GiftCredits", "ShowPortalLink", "Subscription" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcQuotaR), global::FaxGrpc.GrpcQuotaR.Parser, new[]{ "Status", "Quota" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcCoverPageRecord), global::FaxGrpc.GrpcCoverPageRecord.Parser, new[]{ "Name" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcCoverPageImage), global::FaxGrpc.GrpcCoverPageImage.Parser, new[]{ "Body" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcPriceData), global::FaxGrpc.GrpcPriceData.Parser, new[]{ "Content" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcReportData), global::FaxGrpc.GrpcReportData.Parser, new[]{ "Content" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcPurgeDataPeriod), global::FaxGrpc.GrpcPurgeDataPeriod.Parser, new[]{ "Content" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcTransferCreditRequst), global::FaxGrpc.GrpcTransferCreditRequst.Parser, new[]{ "UserName", "Credit" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcUserLoginReqData), global::FaxGrpc.GrpcUserLoginReqData.Parser, new[]{ "AccountType", "LoginID", "Email", "IDToken", "DisplayName", "UserUID", "PhotoUrl" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcUserLoginResult), global::FaxGrpc.GrpcUserLoginResult.Parser, new[]{ "SignInOn", "Quota", "UserDetails" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcUserLogoutReqData), global::FaxGrpc.GrpcUserLogoutReqData.Parser, new[]{ "AccountType", "LoginID", "UserUID" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcUserSetting), global::FaxGrpc.GrpcUserSetting.Parser, new[]{ "FullName", "Email", "PageSize" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcUserLoginData), global::FaxGrpc.GrpcUserLoginData.Parser, new[]{ "AccountType", "DisplayName", "Email", "LoginID", "LoginName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcGetUserResult), global::FaxGrpc.GrpcGetUserResult.Parser, new[]{ "FirstPurchaseBonusRedeemed", "EnableSharePromoCode", "EnableRedeemPromoCode", "Username", "UserSettings", "PromptLoginToEarn", "Login" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.UserLogoutReqData), global::FaxGrpc.UserLogoutReqData.Parser, new[]{ "AccountType", "LoginID", "UserUID" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcUserLogoutResult), global::FaxGrpc.GrpcUserLogoutResult.Parser, new[]{ "LogoutDate", "Quota", "UserDetails" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcDeleteAccountResult), global::FaxGrpc.GrpcDeleteAccountResult.Parser, new[]{ "Quota", "UserDetails" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcUserLogoutData), global::FaxGrpc.GrpcUserLogoutData.Parser, new[]{ "AccountType", "LoginID" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcErrorInfo), global::FaxGrpc.GrpcErrorInfo.Parser, new[]{ "Code", "Message" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcEFaxWebResponse), global::FaxGrpc.GrpcEFaxWebResponse.Parser, new[]{ "Success", "Errors", "Data" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::FaxGrpc.GrpcWebPortalLoginUrlParameter), global::FaxGrpc.GrpcWebPortalLoginUrlParameter.Parser, new[]{ "View" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
