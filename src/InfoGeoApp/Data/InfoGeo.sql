-- O banco pronto que o app leva: municípios do RS e os logradouros dos Correios de cada um
-- (LOGKEYDNE = CodCidade do município).
CREATE TABLE Municipio (Cidade varchar(75), CodCidade integer);
CREATE TABLE Correio (LOGSEQ integer, TPONME varchar(75), LOGNMEOFI varchar(75), BAINMEOFI varchar(75),
    LOGCEP integer, LOGKEYDNE integer, LocNmeOfi varchar(75), UFSLG varchar(2));

INSERT INTO Municipio (Cidade, CodCidade) VALUES
    ('Porto Alegre', 4314902), ('Canoas', 4304606), ('Caxias do Sul', 4305108),
    ('Pelotas', 4314407), ('Santa Maria', 4316907), ('Gravataí', 4309209);

INSERT INTO Correio (LOGSEQ, TPONME, LOGNMEOFI, BAINMEOFI, LOGCEP, LOGKEYDNE, LocNmeOfi, UFSLG) VALUES
    (1, 'Rua', 'dos Andradas', 'Centro Histórico', 90020007, 4314902, 'Porto Alegre', 'RS'),
    (2, 'Avenida', 'Borges de Medeiros', 'Centro Histórico', 90020025, 4314902, 'Porto Alegre', 'RS'),
    (3, 'Avenida', 'Ipiranga', 'Azenha', 90160093, 4314902, 'Porto Alegre', 'RS'),
    (4, 'Avenida', 'João Pessoa', 'Farroupilha', 90040000, 4314902, 'Porto Alegre', 'RS'),
    (5, 'Rua', 'João Alfredo', 'Cidade Baixa', 90050230, 4314902, 'Porto Alegre', 'RS'),
    (6, 'Rua', 'José do Patrocínio', 'Cidade Baixa', 90050002, 4314902, 'Porto Alegre', 'RS'),
    (7, 'Rua', 'Tiradentes', 'Centro', 92010030, 4304606, 'Canoas', 'RS'),
    (8, 'Avenida', 'Getúlio Vargas', 'Centro', 92010000, 4304606, 'Canoas', 'RS'),
    (9, 'Rua', 'Quinze de Janeiro', 'Centro', 92010300, 4304606, 'Canoas', 'RS'),
    (10, 'Avenida', 'Júlio de Castilhos', 'Centro', 95010000, 4305108, 'Caxias do Sul', 'RS'),
    (11, 'Rua', 'Sinimbu', 'Centro', 95020001, 4305108, 'Caxias do Sul', 'RS'),
    (12, 'Rua', 'Os Dezoito do Forte', 'São Pelegrino', 95020470, 4305108, 'Caxias do Sul', 'RS'),
    (13, 'Rua', 'Quinze de Novembro', 'Centro', 96015000, 4314407, 'Pelotas', 'RS'),
    (14, 'Rua', 'General Osório', 'Centro', 96020000, 4314407, 'Pelotas', 'RS'),
    (15, 'Rua', 'do Acampamento', 'Centro', 97050001, 4316907, 'Santa Maria', 'RS'),
    (16, 'Avenida', 'Rio Branco', 'Centro', 97010420, 4316907, 'Santa Maria', 'RS'),
    (17, 'Avenida', 'José Loureiro da Silva', 'Centro', 94010000, 4309209, 'Gravataí', 'RS'),
    (18, 'Rua', 'Anápio Gomes', 'Centro', 94010030, 4309209, 'Gravataí', 'RS');
