-- Users of the program (system database). CLS_USUARIO checks Login and Password here; Iniciales marks the user's rows.
IF OBJECT_ID('dbo.Usuarios') IS NULL
CREATE TABLE dbo.Usuarios (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Login NVARCHAR(50) NOT NULL UNIQUE,
    Password NVARCHAR(100) NOT NULL,
    Nombre NVARCHAR(150) NULL,
    Iniciales NVARCHAR(10) NOT NULL
);
GO
-- The first user of a new installation (change its password after the first start).
IF NOT EXISTS (SELECT 1 FROM dbo.Usuarios WHERE Login = 'admin')
INSERT INTO dbo.Usuarios (Login, Password, Nombre, Iniciales) VALUES ('admin', 'admin', 'Administrador', 'ADM');
