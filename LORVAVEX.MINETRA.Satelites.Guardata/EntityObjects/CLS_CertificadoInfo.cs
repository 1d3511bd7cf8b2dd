/*
 * Carries a CSD or FIEL certificate together with its private key: file paths and raw bytes of the
 * .key and .cer, the passwords, serial number, validity, key length and the written PEM and PFX
 * paths. Unlike the other entity objects here it has no FieldNames class.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>A CSD or FIEL certificate with its private key (book Certificados).</summary>
    public class CLS_CertificadoInfo
    {
        public int Id { get; set; }
        public int PrivateKeyLength { get; set; }
        public string SerialNumber { get; set; }
        public string Data { get; set; }
        /// <summary>
        /// Paths of the key written out as PEM and of the PFX file, each filled after the key has
        /// been processed.
        /// </summary>
        public string ResultKeyFile { get; set; }
        public string PfxFile { get; set; }
        public string PfxPassword { get; set; }
        public string KeyFile { get; set; }
        public string CetificateFile { get; set; }
        public string Password { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Raw contents of the key and certificate files, kept beside their paths in KeyFile and
        /// CetificateFile.
        /// </summary>
        public byte[] KeyFileBytes { get; set; }
        public byte[] CetificateFileBytes { get; set; }
    }
}
