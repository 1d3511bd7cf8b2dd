-- Estuder database (CreateDatabase.cs runs the scripts named *Estuder* there): the client settings (CLS_ClientConfiguration,
-- CLS_EstuderConfigurationInfo) that the mail templates take their sender from; one row, no SMTP account or proxy until one is entered.
IF OBJECT_ID('ESTUDER_CONFIGURATION') IS NULL
CREATE TABLE [ESTUDER_CONFIGURATION] ([Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY, [ClientName] NVARCHAR(MAX) NULL, [AdministratorEmail] NVARCHAR(MAX) NULL,
    [SmtpServer] NVARCHAR(MAX) NULL, [SmtpPort] INT NULL, [SmtpLogin] NVARCHAR(MAX) NULL, [SmtpPass] NVARCHAR(MAX) NULL, [SmtpSSL] BIT NULL,
    [ProxyServer] NVARCHAR(MAX) NULL, [ProxyPort] INT NULL, [ProxyLogin] NVARCHAR(MAX) NULL, [ProxyPass] NVARCHAR(MAX) NULL, [ProxyDomain] NVARCHAR(MAX) NULL);
GO
IF NOT EXISTS (SELECT 1 FROM [ESTUDER_CONFIGURATION])
INSERT INTO [ESTUDER_CONFIGURATION] ([ClientName], [AdministratorEmail], [SmtpServer], [SmtpPort], [SmtpLogin], [SmtpPass], [SmtpSSL])
VALUES ('AuditaNET', '', '', 25, '', '', 0);
GO
