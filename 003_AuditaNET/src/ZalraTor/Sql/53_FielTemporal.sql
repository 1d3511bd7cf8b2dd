-- The company's FIEL (book Aud_FielTemporal, CLS_FielTemporal_DAL): its files, RFC, key password and validity.
EXEC dbo.usp_RegistraBook 'Aud_FielTemporal', 'Aud_FielTemporal';
GO
IF OBJECT_ID('Aud_FielTemporal') IS NULL
CREATE TABLE Aud_FielTemporal (NUM_DOC INT NOT NULL PRIMARY KEY, RutaCertificado NVARCHAR(4000) NULL, RutaKey NVARCHAR(4000) NULL, RFC NVARCHAR(250) NULL,
    ClavePrivada NVARCHAR(250) NULL, ValidoDe DATETIME NULL, ValidoHasta DATETIME NULL, Notificar BIT NULL DEFAULT 0, FHA_ALTA DATETIME NULL DEFAULT GETDATE());
GO
