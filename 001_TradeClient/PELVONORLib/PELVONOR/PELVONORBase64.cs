using System;
using System.Text;

namespace PELVONOR.Utils
{
    public static class PELVONORBase64
    {
        /// <summary>
        /// Base64 of the text in the system code page (Encoding.Default), the code page its readers decode with.
        /// </summary>
        public static string EncodeBase64(string text)
        {
            return Convert.ToBase64String(Encoding.Default.GetBytes(text ?? ""));
        }
    }
}
